/*
 * Fills an NGUI label with the active language's text for key and picks a font that suits its
 * characters. On Awake it subscribes to OnLanguageChanged and applies the text at once. Each
 * refresh changes the text's case, picks a font, then applies the width limit. Text made only of
 * whitelisted Latin characters keeps the label's bitmap font and size, while anything else
 * switches to Unity's built-in Arial at a smaller size. With dynamicLanguageDetection set, the
 * font is also rechecked whenever the label's text changes.
 */
#region

using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

#endregion

namespace Fenrirex
{
    [RequireComponent(typeof(UILabel))]
    public class UILocalizedText : MonoBehaviour
    {
        [HeaderAttribute("i18n")]
        public string key = string.Empty;

        [HeaderAttribute("Constraints")]
        public int maxWidth = 0;

        [HeaderAttribute("Misc")]
        public bool dynamicLanguageDetection;

        private UIFont defaultFont;

        /// <summary>
        /// Shared by all instances and loaded once, on the first unsupported text.
        /// </summary>
        private static Font unityDefaultFont;

        private UILabel label;

        private int defaultFontSize;
        public enum UITextTransform
        {
            None,
            Uppercase,
            Lowercase
        }
        public UITextTransform textTransform = UITextTransform.None;

        /// <summary>
        /// Whole-string whitelist of ASCII letters, digits, common punctuation, accented Latin
        /// letters, space and newline. One character outside it makes IsSupported false, and the
        /// '+' makes an empty string unsupported too.
        /// </summary>
        private static readonly Regex regexSupportedChars = new Regex("(^[a-zA-Z0-9<>$+*\\-\\\\\\/=%\"'#@&_(),.;:?¿!¡|{}\\[\\]`\\^~ ßÀÂÁÃÄÇÉÈÊËÍÌÏÎØÔÕÒÓÖÚÛÙÜÑàâáãäçéèêëíìïîøôõòóöúûùüñ\\n]+$)");
        private static readonly Regex regexChinese = new Regex("(\\p{IsCJKUnifiedIdeographs})+");
        private static readonly Regex regexCyrillic = new Regex("(\\p{IsCyrillic})+");
        private static readonly Regex regexJapHiragana = new Regex("(\\p{IsHiragana})+");
        private static readonly Regex regexJapKatakana = new Regex("(\\p{IsKatakana})+");

        private void Awake()
        {
            label = GetComponent<UILabel>();
            label.supportEncoding = true;
            label.symbolStyle = NGUIText.SymbolStyle.Colored;
            defaultFontSize = label.fontSize;

            if (dynamicLanguageDetection)
            {
                label.OnTextUpdate += UpdateFont;
            }

            // Each label keeps its own bitmap font to restore after a fallback font.
            defaultFont = label.bitmapFont;

            // A label created while no I18n exists never subscribes, so it keeps its authored
            // text.
            if (I18n.instance != null)
            {
                I18n.instance.OnLanguageChanged += UpdateText;
                UpdateText();
            }
        }

        private void OnDestroy()
        {
            if (label != null)
            {
                label.OnTextUpdate -= UpdateFont;
            }
            if (I18n.instance != null)
            {
                I18n.instance.OnLanguageChanged -= UpdateText;
            }
        }

        private void UpdateText()
        {
            if (!string.IsNullOrEmpty(key))
            {
                label.text = GetTransformedText(I18n.GetString(key));
                UpdateFont();
            }
            UpdateConstraints();
        }

        public void UpdateFont()
        {
            UpdateFont(label.text);
        }

        public void UpdateFont(string text)
        {
            // The fallback size drops by 8, 4 or 2: a default size of 30 becomes 22, 24 becomes
            // 20, and 20 becomes 18.
            if (!IsSupported(text))
            {
                if (unityDefaultFont == null)
                {
                    unityDefaultFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
                }
                label.trueTypeFont = unityDefaultFont;
                label.fontSize = defaultFontSize - GetTrueTypeFontReduction();
                return;
            }
            // If no bitmap font was recorded in Awake, the label keeps whatever font it has.
            if (defaultFont != null)
            {
                label.bitmapFont = defaultFont;
                label.fontSize = defaultFontSize;
            }
        }

        public void UpdateConstraints()
        {
            // Shrinks by one step of 8 per call without measuring again, so a label far wider than
            // maxWidth can stay too wide.
            if (maxWidth != 0 && label.width > maxWidth)
            {
                label.fontSize -= 8;
            }
        }

        public string GetTransformedText(string text)
        {
            switch (textTransform)
            {
                case UITextTransform.Uppercase:
                    text = text.ToUpper();
                    break;
                case UITextTransform.Lowercase:
                    text = text.ToLower();
                    break;
            }
            return text;
        }

        private int GetTrueTypeFontReduction()
        {
            if (defaultFontSize > 24)
            {
                return 8;
            }
            if (defaultFontSize == 24)
            {
                return 4;
            }
            return 2;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // Helpers
        /////////////////////////////////////////////////////////////////////////////////

        public string Label
        {
            // Fetches the UILabel on first use, so text can be read or set before Awake has run.
            // Setting it bypasses localization and the case transform.
            get
            {
                if (label == null)
                {
                    label = GetComponent<UILabel>();
                }
                return label.text;
            }
            set
            {
                if (label == null)
                {
                    label = GetComponent<UILabel>();
                }

                label.text = value;
            }
        }

        public static bool IsSupported(string s)
        {
            return regexSupportedChars.IsMatch(s);
        }

        /// <summary>
        /// IsChinese, IsCyrillic and IsJapanese report whether that script appears anywhere in the
        /// string, unlike IsSupported, which tests the whole string.
        /// </summary>
        public static bool IsChinese(string s)
        {
            return regexChinese.IsMatch(s);
        }

        public static bool IsCyrillic(string s)
        {
            return regexCyrillic.IsMatch(s.ToString());
        }

        public static bool IsJapanese(string s)
        {
            return regexJapHiragana.IsMatch(s.ToString()) || regexJapKatakana.IsMatch(s.ToString());
        }
    }
}
