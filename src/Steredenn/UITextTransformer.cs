/*
 * String helpers for UI labels: masking text, formatting seconds as a clock, and wrapping text in
 * bracket pairs or NGUI color markup.
 */
using System.Text;
using UnityEngine;

namespace Fenrirex.Steredenn {
    public static class UITextTransformer {

        /// <summary>
        /// One question mark per character, so LASER becomes ?????.
        /// </summary>
        public static string ToUnknown(string data) {
            var sb = new StringBuilder();
            for(int i = 0; i < data.Length; i++) {
                sb.Append("?");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 125.7 s gives 02:05. Minutes are not capped, so 3725 s gives 62:05.
        /// </summary>
        public static string TimeToText(float time) {
            string minutes = Mathf.Floor(time / 60).ToString("00");
            string seconds = Mathf.Floor(time % 60).ToString("00");

            return minutes + ":" + seconds;
        }

        #region WrapInParentheses
        public static string WrapInBrackets(string data, bool spacer = false) {
            return WrapInSymbols(data, '[', ']', spacer);
        }

        public static string WrapInBraces(string data, bool spacer = false) {
            return WrapInSymbols(data, '{', '}', spacer);
        }

        public static string WrapInParentheses(string data, bool spacer = false) {
            return WrapInSymbols(data, '(', ')', spacer);
        }

        public static string WrapInChevrons(string data, bool spacer = false) {
            return WrapInSymbols(data, '<', '>', spacer);
        }

        /// <summary>
        /// With spacer true, square brackets give [ A ]; otherwise they give [A].
        /// </summary>
        private static string WrapInSymbols(string data, char start, char end, bool spacer) {
            return spacer ? start + " " + data + " " + end : start + data + end;
        }
        #endregion

        /// <summary>
        /// Produces NGUI markup such as [ff0000]TEXT[-], where [-] ends the color.
        /// </summary>
        public static string WrapInColor(string data, string color) {
            return "[" + color + "]" + data + "[-]";
        }

    }
}
