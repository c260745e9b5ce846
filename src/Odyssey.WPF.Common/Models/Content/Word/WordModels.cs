/*
 * Holds word-study records as plain property bags; only WordItem derives values, turning
 * dot-separated etymology text into blank, gloss and filled strings and choosing a learning mode
 * from which media fields are filled.
 */
using System;
using System.Linq;

namespace Odyssey.WPF.Common.Models.Content.Word;

public class WordItem
{
  public int WordId { get; set; }
  public int UnitId { get; set; }
  public string Word { get; set; } = "";         // 영어 단어
  public string Meaning { get; set; } = "";      // 한글 뜻
  public string PartOfSpeech { get; set; } = ""; // n./v./adj./adv.
  public string? AudioUrl { get; set; }
  public string? ImageUrl { get; set; }
  public string? VideoUrl { get; set; }
  public string? EtymologySplit { get; set; }
  public string? EtymologyHints { get; set; }
  public string? SyllableSplit { get; set; }

  /// <summary>
  /// One "___" per dot-separated part, joined by " . ", so EtymologySplit "re.turn" gives "___ .
  /// ___"; null or empty gives "".
  /// </summary>
  public string EtymologyBlank =>
      !string.IsNullOrEmpty(EtymologySplit)
          ? string.Join(" . ", EtymologySplit.Split('.').Select(_ => "___"))
          : "";

  public string EtymologyGloss =>
      !string.IsNullOrEmpty(EtymologyHints)
          ? string.Join(" . ", EtymologyHints.Split('.'))
          : "";

  public string EtymologyFilled =>
      !string.IsNullOrEmpty(EtymologySplit)
          ? string.Join(" . ", EtymologySplit.Split('.'))
          : "";

  /// <summary>
  /// The first non-empty field wins: etymology split, then video, then image, else plain text, so a
  /// word with both a video and an etymology split is taught by etymology.
  /// </summary>
  public WordLearningType LearningType =>
      !string.IsNullOrEmpty(EtymologySplit) ? WordLearningType.Etymology :
      (!string.IsNullOrEmpty(VideoUrl) ? WordLearningType.Video :
      (!string.IsNullOrEmpty(ImageUrl) ? WordLearningType.Image : WordLearningType.Text));
}

public class WordUnit
{
  public int UnitId { get; set; }
  public int CourseId { get; set; }
  public int UnitNo { get; set; }
  public int OrderNo { get; set; }
  public string UnitTitle { get; set; } = "";
}

public class WordWrongChoice
{
  public int WrongId { get; set; }
  public int WNum { get; set; }              // 연결 문헌의 단어 번호
  public string Word { get; set; } = "";     // 영어단어 (문맥용)
  public string WrongMeaning { get; set; } = "";  // 오답 뜻
  public int IsActive { get; set; } = 1;
  public string CreatedDt { get; set; } = "";
}
