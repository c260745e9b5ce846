-- 콘텐츠 테스트 행 (content_schema.sql 위에 넣는다)
INSERT INTO CONTENT_WORD_COURSE VALUES (1, 3, '3급 단어'), (2, 4, '4급 단어');
INSERT INTO CONTENT_WORD_UNIT VALUES (10, 1, 1, 'Unit 1'), (11, 1, 2, 'Unit 2'), (20, 2, 1, '4급 Unit 1');
INSERT INTO CONTENT_WORD_LIST VALUES
  (101, 10, 'return', '돌아오다', 'v.', 'a/101.mp3', NULL, NULL, 're.turn', '다시.돌다', 're-turn'),
  (102, 10, 'apple', '사과', 'n.', 'a/102.mp3', 'i/102.png', NULL, NULL, NULL, 'ap-ple'),
  (103, 11, 'run', '달리다', 'v.', NULL, NULL, 'v/103.mp4', NULL, NULL, NULL),
  (201, 20, 'abandon', '버리다', 'v.', NULL, NULL, NULL, NULL, NULL, NULL);
INSERT INTO CONTENT_WORD_KOREAN_SYN VALUES (101, '귀환하다'), (101, '복귀하다'), (102, '능금');
INSERT INTO CONTENT_WORD_ENGLISH_SYN VALUES (101, 'come back'), (101, 'go back');
INSERT INTO CONTENT_WORD_WRONG_LIST VALUES (1, 'return', 2, '떠나다', 1, ''), (2, 'return', 1, '머물다', 1, ''), (3, 'return', 3, '숨다', 0, '');

INSERT INTO CONTENT_GRAMMAR_COURSE VALUES (1, '문법 기초');
INSERT INTO CONTENT_GRAMMAR_UNIT VALUES
  (31, 1, 1, 'be동사', 'STUDY', 'v/31a.mp4', NULL, 'v/31c.mp4', 1, 'G_BE|G_NOT'),
  (32, 1, 2, '일반동사', 'STUDY', NULL, NULL, NULL, 2, 'G_DO'),
  (33, 1, 3, '시제', 'STUDY', NULL, NULL, NULL, 3, 'G_T');
INSERT INTO CONTENT_GRAMMAR_EXPL_SENTENCE VALUES (31, 2, 'EX', 'I am a boy.'), (31, 1, 'TITLE', 'be동사란?'), (32, 1, 'TITLE', '일반동사');
INSERT INTO CONTENT_GRAMMAR_GROUP VALUES (1, 'G_BE', 1, 2, 'be 기본'), (2, 'G_NOT', 4, 1, 'be 부정'), (3, 'G_DO', 1, 1, NULL);
INSERT INTO CONTENT_GRAMMAR_LIST (grammar_id, tag_code, c_num, group_no, que_no, direction, example, choice_1, choice_2, choice_3, answer, del_flag) VALUES
  (1001, 'G_BE', 1, 1, 1, '알맞은 것을 고르시오', 'I ___ a boy.', 'am', 'is', 'are', '1', 'N'),
  (1002, 'G_BE', 1, 1, 2, '알맞은 것을 고르시오', 'She ___ tall.', 'am', 'is', 'are', '2', 'N'),
  (1003, 'G_BE', 1, 1, 3, '알맞은 것을 고르시오', 'We ___ old.', 'am', 'is', 'are', '3', 'Y'),
  (1004, 'G_NOT', 4, 2, 1, '부정문으로 쓰시오', 'I am happy.', NULL, NULL, NULL, NULL, 'N');
INSERT INTO CONTENT_GRAMMAR_ANSWER VALUES (1, 1004, 'I am not happy.'), (2, 1004, 'I''m not happy.');
INSERT INTO CONTENT_GRAMMAR_REVIEW_LIST (review_id, tag_code, difficulty, c_num, direction, example, choice_1, choice_2, answer, del_flag) VALUES
  (1, 'G_BE', 1, 1, '고르시오', 'He ___ kind.', 'is', 'are', '1', 'N'),
  (2, 'G_BE', 1, 4, '영작하시오', '그들은 친절하다.', NULL, NULL, NULL, 'N'),
  (3, 'G_BE', 2, 1, '고르시오', 'You ___ late.', 'is', 'are', '2', 'N'),
  (4, 'G_BE', 1, 1, '고르시오', 'It ___ hot.', 'is', 'are', '1', 'Y');
INSERT INTO CONTENT_GRAMMAR_REVIEW_ANSWER VALUES (1, 2, NULL, 'They are kind.'), (2, 2, NULL, 'They''re kind.');

INSERT INTO CONTENT_SYNTAX_COURSE VALUES (1, '구문 기초');
INSERT INTO CONTENT_SYNTAX_UNIT VALUES (41, 1, 1, '주어와 동사', 'S_SV', '1형식', ''), (42, 1, 2, '목적어', 'S_SVO', NULL, '');
INSERT INTO CONTENT_SYNTAX_LIST VALUES
  (401, 41, 'STUDY', 2, 'S_SV', 'Birds fly.', 'Birds / fly.', '새들은 난다.', '새들은 / 난다.', 'S / V', 1, ''),
  (402, 41, 'STUDY', 1, 'S_SV', 'I run.', 'I / run.', '나는 달린다.', '나는 / 달린다.', 'S / V', 1, ''),
  (403, 41, 'EXAM', 3, 'S_SV', 'Time flies.', 'Time / flies.', '시간이 흐른다.', '시간이 / 흐른다.', 'S / V', 1, ''),
  (404, 41, 'EXAM', 4, 'S_SV', 'Dogs bark.', 'Dogs / bark.', '개가 짖는다.', '개가 / 짖는다.', 'S / V', 0, '');
INSERT INTO CONTENT_SYNTAX_REVIEW_LIST VALUES
  (451, 41, 'S_SV', 'Cats sleep.', 'Cats / sleep.', '고양이는 잔다.', '고양이는 / 잔다.', 'S / V', 1, 1, ''),
  (452, 41, 'S_SV', 'Fish swim.', 'Fish / swim.', '물고기는 헤엄친다.', '물고기는 / 헤엄친다.', 'S / V', 1, 0, '');
INSERT INTO CONTENT_SYNTAX_KOR_ANSWER VALUES (1, 401, 1, '날아간다', ''), (2, 401, 0, '새들은', ''), (3, 401, 1, '난다', '');
INSERT INTO CONTENT_SYNTAX_REVIEW_ANSWER VALUES (1, 451, 0, '고양이는', '');
INSERT INTO CONTENT_SYNTAX_HELPER VALUES
  (1, 1, NULL, NULL, NULL, 'S', 'HINT', NULL, '주어를 찾으세요', 1, ''),
  (2, 1, 41, 401, 0, 'V', 'HINT', 'fly', '문장별 안내', 1, ''),
  (3, 1, NULL, NULL, NULL, 'V', 'HINT', NULL, '꺼진 안내', 0, '');

INSERT INTO CONTENT_KOREAN_MORPH_DATA VALUES (1, 'JOSA', '은', 1, '주격'), (2, 'JOSA', '에게서', 2, '부사격'), (3, 'EOMI', '다', 3, '종결');
INSERT INTO CONTENT_KOREAN_MEANING_SYN VALUES (1, '돌아오다'), (1, '복귀하다');
INSERT INTO CONTENT_ENGLISH_MEANING_SYN VALUES (7, 'big'), (7, 'large');
INSERT INTO CONTENT_EBOOKS_COURSE VALUES (1, 'Book B', 'c/b.png', 2, 2, 10, 1), (2, 'Book A', 'c/a.png', 2, 1, 8, 1), (3, 'Hidden', NULL, 2, 3, 5, 0), (4, 'Other', NULL, 3, 1, 5, 1);

INSERT INTO CONTENT_READING_COURSE VALUES (1, '리딩 기초');
INSERT INTO CONTENT_READING_UNIT VALUES
  (51, 1, 1, 'My Day', 'p/51.pdf', NULL, 'a/51.mp3', 2, 1, ''),
  (52, 1, 2, 'Closed', NULL, NULL, NULL, 0, 0, ''),
  (53, 1, 3, 'My Dog', NULL, NULL, NULL, 1, 1, '');
INSERT INTO CONTENT_READING_SENTENCE_LIST VALUES
  (5101, 51, 2, 'I eat lunch.', '["I","eat lunch"]', '나는 점심을 먹는다.', '["나는","점심을 먹는다"]', '["S","V"]', 3.5, 5.0, '["lunch"]', 1, ''),
  (5102, 51, 1, 'I get up.', '["I","get up"]', '나는 일어난다.', '["나는","일어난다"]', '["S","V"]', 0, 3.5, NULL, 1, ''),
  (5103, 51, 3, 'Hidden.', NULL, NULL, NULL, NULL, NULL, NULL, NULL, 0, '');
INSERT INTO CONTENT_READING_WORD_LIST VALUES
  (511, 51, 2, 'lunch', '점심', 'n.', 5101, 2, 'SINGLE', NULL, NULL, 1, ''),
  (512, 51, 1, 'get up', '일어나다', 'v.', 5102, 1, 'PHRASE', 'get+up', NULL, 1, ''),
  (513, 51, 3, 'old', '오래된', 'adj.', NULL, NULL, 'SINGLE', NULL, NULL, 0, '');
INSERT INTO CONTENT_READING_GRAMMAR_LIST VALUES (1, 51, 2, 'EX', 'I eat.', 1, ''), (2, 51, 1, 'TITLE', '현재시제', 1, ''), (3, 51, 3, 'EX', 'hidden', 0, '');
INSERT INTO CONTENT_READING_SYNTAX_HELPER VALUES
  (1, 1, NULL, NULL, 'S', NULL, '주어를 찾아보세요', 1, ''),
  (2, 1, 5101, 1, 'V', 'eat', '동사는 eat lunch 전체입니다', 1, '');
INSERT INTO CONTENT_READING_GRAMMAR_CARD VALUES (61, 51, 'I eat lunch every day.', 'a/61.mp3', '[]', '[1,3]', '[["eat","eats"],["every","all"]]', 1, '');
INSERT INTO CONTENT_READING_GRAMMAR_TEST VALUES
  (1, 61, 2, 'She ___ lunch.', 'eat', 'eats', 2, '3인칭 단수', 1, ''),
  (2, 61, 1, 'I ___ lunch.', 'eat', 'eats', 1, NULL, 1, ''),
  (3, 61, 3, 'hidden', 'a', 'b', 1, NULL, 0, '');

INSERT INTO CONTENT_SPEAKING_COURSE VALUES (1, '말하기 1단계', 1, 40, 1), (2, '말하기 2단계 (구)', 2, 30, 0), (3, '말하기 2단계', 2, 60, 1);
INSERT INTO CONTENT_SPEAKING_UNIT VALUES (71, 1, 1, 'Greetings', 0, '인사', ''), (72, 1, 2, 'Test 1', 1, NULL, '');
INSERT INTO CONTENT_SPEAKING_LIST VALUES
  (7101, 71, 2, 'How are you?', '어떻게 지내?', '안부를 물을 때', 'v/7101.mp4', 'a/7101.mp3', 1, '2026-01-02 10:00:00'),
  (7102, 71, 1, 'Hello.', '안녕.', '처음 만날 때', NULL, 'a/7102.mp3', 1, '2026-01-01 10:00:00'),
  (7103, 71, 3, 'Hidden.', '', '', NULL, NULL, 0, '2026-01-01 10:00:00');

INSERT INTO CONTENT_WRITING_COURSE VALUES (1, '영작 기초');
INSERT INTO CONTENT_WRITING_UNIT VALUES (81, 1, 1, '현재시제', 'W_PRES', NULL, NULL, NULL, 1, ''), (82, 1, 2, '닫힌 단원', 'W_X', NULL, NULL, NULL, 0, '');
INSERT INTO CONTENT_WRITING_WORD_LIST VALUES (811, 81, 2, 'school', '학교', NULL, 1, ''), (812, 81, 1, 'go', '가다', NULL, 1, ''), (813, 81, 3, 'old', '오래된', NULL, 0, '');
INSERT INTO CONTENT_WRITING_SENTENCE_LIST VALUES
  (8101, 81, 1, 2, 'STUDY', '나는 학교에 간다.', 'I [go] to [school].', NULL, 1, ''),
  (8102, 81, 1, 1, 'STUDY', '매일', 'Every day,', NULL, 1, ''),
  (8103, 81, 2, 1, 'TEST', '그는 학교에 간다.', 'He [goes] to school.', NULL, 1, ''),
  (8104, 81, 3, 1, 'STUDY', '숨김', 'hidden', NULL, 0, '');
INSERT INTO CONTENT_WRITING_COMMENT_LIST VALUES ('C01', '동사 형태를 확인하세요.', 'c01.mp3'), ('C02', '전치사를 확인하세요.', NULL), ('C03', '쓰지 않는 안내', NULL);
INSERT INTO CONTENT_WRITING_LINE_WRONG_WORD VALUES (8101, 2, 'goes', 'C01'), (8103, 2, 'go', 'C01'), (8104, 1, 'x', 'C02');
INSERT INTO CONTENT_WRITING_MODULE_LIST VALUES ('go', 'goes', 2, 'goes'), ('go', 'go', 1, 'go'), ('school', 'school', 1, 'school');
INSERT INTO CONTENT_WRITING_MODULE_WRONG_WORD VALUES ('school', 'school', 1, 'scool', 'C02'), ('school', 'school', 1, 'schol', 'C02');
INSERT INTO CONTENT_WRITING_PATTERN_SPEAKING_LIST VALUES (1, 1, 81, 2, 'I go to school.', '나는 학교에 간다.', 'a/p1.mp3', 1), (2, 1, 81, 1, 'I go.', '나는 간다.', 'a/p2.mp3', 1), (3, 1, 81, 3, 'hidden', '', NULL, 0);

INSERT INTO CONTENT_LISTENING_COURSE VALUES (1, '듣기 기초', 3, 1), (2, '듣기 닫힘', 5, 0);
INSERT INTO CONTENT_LISTENING_UNIT VALUES (91, 1, 1, 'At School', NULL, 1, ''), (92, 1, 2, 'Closed', NULL, 0, ''), (93, 1, 3, 'At Home', NULL, 1, '');
INSERT INTO CONTENT_LISTENING_LIST VALUES
  (9101, 91, 2, '알맞은 답을 고르시오', 'a/9101.mp3', 'A', 'B', 'C', 'D', NULL, 3, 1, ''),
  (9102, 91, 1, '알맞은 답을 고르시오', 'a/9102.mp3', 'A', 'B', 'C', NULL, NULL, 1, 1, ''),
  (9103, 91, 3, 'hidden', NULL, NULL, NULL, NULL, NULL, NULL, 1, 0, '');
INSERT INTO CONTENT_LISTENING_SENTENCE VALUES
  (1, 9101, 2, 'See you.', '또 보자.', NULL, NULL, 1, ''),
  (2, 9101, 1, 'Bye.', '안녕.', NULL, NULL, 1, ''),
  (3, 9102, 1, 'Hi.', '안녕.', NULL, NULL, 1, ''),
  (4, 9102, 2, 'hidden', '', NULL, NULL, 0, '');

INSERT INTO CONTENT_LEVELTEST_WORD VALUES (1, 3, 1, 'apple', '사과'), (2, 3, 1, 'run', '달리다'), (3, 3, 2, 'blue', '파란'), (4, 4, 1, 'abandon', '버리다');
INSERT INTO CONTENT_LEVELTEST_WORD_MEANING VALUES (1, '사과'), (1, '능금'), (3, '파란'), (4, '버리다');
INSERT INTO CONTENT_LEVELTEST_GRAMMAR VALUES
  (1, 3, 1, 2, 'CHOICE', '고르시오', 'She ___ tall.', 'is'),
  (2, 3, 1, 1, 'WRITE', '쓰시오', 'I ___ a boy.', 'am'),
  (3, 3, 2, 1, 'CHOICE', '고르시오', 'They ___ here.', 'are');
INSERT INTO CONTENT_LEVELTEST_READING VALUES (1, 3, 'I like dogs.', '나는 개를 좋아한다.'), (2, 3, 'It is cold.', '춥다.'), (3, 3, 'He runs.', '그는 달린다.'), (4, 4, 'Time flies.', '시간이 빠르다.');
