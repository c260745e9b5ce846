namespace Odyssey.WPF.Common.Models.Content.Ebooks;

/// <summary>
/// Odyssey_Content.Ebook_Unit row + Reading 모듈 완료 카운트.
/// 카탈로그(도서원문/전자책 반복) 시트와 1:1 매핑.
/// </summary>
public class EbookBook
{
    /// <summary>BookNo (1~354)</summary>
    public int    BookNo        { get; set; }

    /// <summary>카탈로그의 원본 도서명 (URL/PDF 경로 생성에 사용)</summary>
    public string BookTitle     { get; set; } = string.Empty;

    /// <summary>로컬 커버 이미지 절대 경로 (ImagePath/BookTitle.jpg). 빈 문자열이면 이미지 없음.</summary>
    public string CoverImagePath { get; set; } = string.Empty;

    /// <summary>난이도 (1..10)</summary>
    public int    Level         { get; set; }

    /// <summary>카탈로그의 총 유닛 수 (첨삭 쿼리 총 라운드 == 이 값으로 가정). 최소 1.</summary>
    public int    TotalUnits    { get; set; } = 1;

    /// <summary>현재 학생의 Reading.CompleteCount (0..TotalUnits)</summary>
    public int    CompleteCount { get; set; }

    /// <summary>녹음 파일 존재 여부 — Qtacec01.mp3 (1..354)</summary>
    public bool   HasRecording  { get; set; }

    /// <summary>카탈로그의 순번 (도서 순서)</summary>
    public int    BookOrder     { get; set; }
}
