/*
 * Inserts line breaks into text for a Text component, following Japanese rules for characters that
 * may not start or end a line and keeping Latin runs together. GetWordList cuts the input into
 * pieces. GetFormatedText measures each piece by assigning it to the Text and reading
 * preferredWidth, and puts a newline before any piece that would push the running width past the
 * RectTransform's width. Measuring overwrites Text.text, so the result must be assigned
 * afterwards, as SetTextFormatting does. modifiedMap records where each emitted source character
 * lands in the result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TORVAVIA
{
    [RequireComponent(typeof(Text))]
    [ExecuteInEditMode]
    public class JapaneseHyphenation : UIBehaviour
    {
        /// <summary>
        /// Matches color, size, bold and italic tags so they are stripped before measuring and add
        /// no width.
        /// </summary>
        private const string RITCH_TEXT_REPLACE = @"(\<color=.*?\>|</color>|\<size=\d+\>|</size>|<b>|</b>|<i>|</i>)";
        /// <summary>
        /// Characters that must not begin a line, such as closing brackets, small kana, dashes and
        /// punctuation.
        /// </summary>
        private static readonly char[] HYP_FRONT = ",)]｝、。）〕〉》」』】〙〗〟’”｠»ァィゥェォッャュョヮヵヶっぁぃぅぇぉっゃゅょゎ‐゠–〜ー?!！？‼⁇⁈⁉・:;。.".ToCharArray();
        /// <summary>
        /// Opening brackets and quotes, which must not end a line.
        /// </summary>
        private static readonly char[] HYP_BACK = "(（[｛〔〈《「『【〘〖〝‘“｟«".ToCharArray();
        /// <summary>
        /// When the next character is in this table, GetWordList keeps extending the current piece,
        /// so ASCII letters and digits stay together.
        /// </summary>
        private static readonly char[] HYP_LATIN = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789<>=/().,".ToCharArray();

        private RectTransform _rectTransform;
        private RectTransform _RectTransform {
            get {
                if (_rectTransform == null) {
                    _rectTransform = GetComponent<RectTransform>();
                }

                return _rectTransform;
            }
        }

        private Text text;
        private Text Text {
            get { return text ?? (text = GetComponent<Text>()); }
        }

        /// <summary>
        /// Assigns the string as is, with no line breaking.
        /// </summary>
        public void SetText(string str) {
            Text.text = str;
        }

        public void SetTextFormatting(string str) {
            List<int> notUse;
            Text.text = GetFormatedText(out notUse, str, null);
        }

        /// <summary>
        /// ２つの単語の間にスペースがあるときの、スペース分の幅
        /// 2つの単語をつなげて表示したときと、間にスペースを入れて表示したときの単語同士の幅の差を計算して求めている
        /// 　※表示される文字は日本語で、スペースでの折り返しが要らない言語の場合の判定で使うだけなので、日本語以外の言語で正確な値ではない可能性がある。
        /// </summary>
        private float GetSpaceWidth() {
            float withSpaceWidth = GetTextWidth("m m");
            float noSpaceWidth = GetTextWidth("mm");
            return withSpaceWidth - noSpaceWidth;
        }

        /// <summary>
        /// Textの文字を、message に置き換えた場合の、文字列の横幅 pixel
        /// </summary>
        private float GetTextWidth(string message) {
            // Tags are removed only when the Text renders rich text; otherwise they are measured
            // as literal characters.
            if (Text.supportRichText) {
                message = Regex.Replace(message, RITCH_TEXT_REPLACE, string.Empty);
            }

            // Side effect: the Text's visible content becomes the measured string.
            Text.text = message;

            return Text.preferredWidth;
        }

        /// <returns>
        /// 処理後の文字列
        /// </returns>
        /// <param name="msg">
        /// 元の文字列
        /// </param>
        public string GetFormatedText(out List<int> modifiedMap, string msg, Range[] unsplittableRanges = null) {
            // Entry k of the map is the index in the result of the k-th character that GetWordList
            // emits.
            modifiedMap = new List<int>(msg == null ? 0 : msg.Length);

            if (string.IsNullOrEmpty(msg)) {
                return string.Empty;
            }

            // The rect's width is the width budget for each line.
            float width = _RectTransform.rect.width;

            //スペース幅を加味した一行の横幅を取得する
            float spaceWidth = GetSpaceWidth();

            // Overflow stops the Text from wrapping on its own; the setting is left in place after
            // formatting.
            Text.horizontalOverflow = HorizontalWrapMode.Overflow;

            var builder = new StringBuilder();

            float textWidth = 0;

            //調べる
            foreach (string word in GetWordList(msg, unsplittableRanges)) {
                // wordごとに横幅を調べ、1lineあたりのwidthを超えたら \n を苦闘につける

                //wordの横幅を計算する
                textWidth += GetTextWidth(word);

                // Only a piece that is exactly NewLine matches here; a piece with text before its
                // newline takes the other branch.
                if (word == System.Environment.NewLine) {
                    //この位置で改行される時は、横幅を0に戻す
                    textWidth = 0;
                } else {
                    //スペースだけの文言 "　" の時
                    if (word == " ") {
                        //半角全角混在してるときは、widthにはいってるpixelが変なことになるので、スペース幅を足してちょっと調整する
                        //スペースが１個なのに、２個分入っていたりしたので１スペース分足したら、ゲームの表示幅が１文字弱くらいの幅になった
                        textWidth += spaceWidth;
                    }

                    //以下の場合は、「次の文字から改行」
                    if (textWidth > width)       //表示最大幅を超えるとき
                    {
                        // Example: width 200, running width 180 and a 30-pixel piece give 210, so
                        // a newline goes before the piece and the running width restarts at 30.
                        builder.Append(System.Environment.NewLine);
                        // Re-measures the piece alone, so spaceWidth added for a lone space is not
                        // carried onto the new line.
                        textWidth = GetTextWidth(word);
                    }
                }

                for (var i = 0; i < word.Length; i++) {
                    // Positions are taken after any inserted newline and before the piece is
                    // appended; with a one-character newline, "abc" plus the break has length 4,
                    // so the next piece's first character maps to 4.
                    modifiedMap.Add(builder.Length + i);
                }

                builder.Append(word);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Walks the text once and accumulates characters in line, yielding a piece whenever a
        /// break is allowed after it. An unsplittable range that starts at the current index is
        /// taken whole.
        /// </summary>
        private IEnumerable<string> GetWordList(string tmpText, Range[] unsplittableRanges) {
            var line = new StringBuilder();
            // Stands in for a missing neighbour at either end of the text; it is in none of the
            // character tables.
            char emptyChar = '\0';
            for (var characterIndex = 0; characterIndex < tmpText.Length; ) {
                var firstIndex = characterIndex;
                var lastIndex = characterIndex;

                if (unsplittableRanges != null) {
                    // Only the first range whose first equals the current index is used; a range
                    // starting inside a piece already taken is never reached.
                    foreach (var range in unsplittableRanges) {
                        if (range.first == firstIndex) {
                            // Example: a range 3..10 on a 6-character text is clipped to 3..5.
                            lastIndex = Mathf.Min(range.last, tmpText.Length - 1);
                            break;
                        }
                    }
                }

                var firstCharacter = tmpText[firstIndex];
                var lastCharacter = tmpText[lastIndex];
                var nextCharacter = lastIndex < (tmpText.Length - 1) ? tmpText[lastIndex + 1] : emptyChar;
                var preCharacter = (firstIndex > 0) ? tmpText[firstIndex - 1] : emptyChar;

                if (firstIndex == lastIndex) {
                    line.Append(firstCharacter);
                } else {
                    var targetWord = tmpText.Substring(firstIndex, lastIndex - firstIndex + 1);
                    line.Append(targetWord);
                }

                // Jumps past the whole taken span.
                characterIndex = lastIndex + 1;

                //lineに改行が付属していた場合は、強制改行なので、
                //改行までの文字を出力して、次のwordに進む
                var lineString = line.ToString();
                // A piece ending in NewLine is yielded at once, so a forced break closes the
                // current piece.
                if (lineString.EndsWith(System.Environment.NewLine)) {
                    yield return (lineString);
                    line.Length = 0;
                    continue;
                }

                //改他は一文字で出力するパターン
                if (System.Environment.NewLine == lineString) {
                    yield return (lineString);
                    line.Length = 0;
                    continue;
                }

                //改行文字の一文字目のみの時は、続いて調査する
                if (System.Environment.NewLine.StartsWith(lineString)) {
                    continue;
                }

                //それから文字列の切り出し区切り位置の制御
                //・momo単位に。ただし前黙だけとか、括弧始まり、禁則文字始まり、です
                //　⇒ALPHANUM単位 ＋ 禁則文字出力後は区切らない
                if ((IsLatin(firstCharacter) && IsLatin(preCharacter) && IsLatin(firstCharacter) && (!IsLatin(preCharacter)))
                    || ((!IsLatin(firstCharacter)) && CHECK_HYP_BACK(preCharacter) && (!CHECK_HYP_FRONT(nextCharacter)))  //それ以外で括弧から始まる場合
                    || ((!IsLatin(nextCharacter)) && (!CHECK_HYP_FRONT(nextCharacter)) && (!CHECK_HYP_BACK(lastCharacter)))
                    //それ以外で、次が禁則始まり or 括弧始まり or end
                    || (lastIndex == tmpText.Length - 1))
                {
                    // Emitted when it follows an opening bracket, starts non-Latin and the next
                    // character is not line-start-forbidden, or when the next character is neither
                    // Latin nor line-start-forbidden and this piece does not end in an opening
                    // bracket, or at the end of the text.
                    yield return (lineString);
                    // Clearing line starts the next piece. Example: in "abc" followed by a kana,
                    // 'a' and 'b' see a Latin next character and keep accumulating, and "abc" is
                    // yielded at 'c'.
                    line.Length = 0;
                }
            }
        }

        private static bool CHECK_HYP_FRONT(char str) {
            // Linear search of the table on every call.
            return System.Array.Exists(HYP_FRONT, item => item == str);
        }

        private static bool CHECK_HYP_BACK(char str) {
            return System.Array.Exists(HYP_BACK, item => item == str);
        }

        private static bool IsLatin(char s) {
            return System.Array.Exists(HYP_LATIN, item => (item == s));
        }


        /// <summary>
        /// Inclusive character indexes of a span that GetWordList keeps in one piece; a last index
        /// beyond the text end is clipped.
        /// </summary>
        public struct Range
        {
            public int first;
            public int last;
        }
    }
}
