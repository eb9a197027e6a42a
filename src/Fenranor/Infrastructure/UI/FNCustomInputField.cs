/*
 * Wraps a Unity InputField to cap its content by UTF-8 byte count rather than character count,
 * optionally drop whitespace as it is typed, and report the text and remaining bytes through
 * ContentChangedAction at Start and on every value change. Typed characters pass through
 * OnValidateInput, which rejects one by returning '\0'. With sync on, OnEndEdit copies the text
 * component's text back into the field. ValidateEmail applies the email pattern only when the
 * field's content type is EmailAddress.
 */
using System;
using System.Text;
using Fenranor.Infrastructure.Utils;
using UnityEngine;
using UnityEngine.UI;
using Regex = System.Text.RegularExpressions.Regex;

namespace Fenranor.Infrastructure.UI
{
    public class FNCustomInputField : MonoBehaviour
    {
        #region Internal

        /// <summary>
        /// amountBytes receives the remaining byte budget (maxBytes minus the current text's UTF-8
        /// size), not the bytes used.
        /// </summary>
        public delegate void ContentChanged(string content, int amountBytes);

        #endregion

        #region Field

        public ContentChanged ContentChangedAction;
        [SerializeField] private InputField input;

        //最終帳號為兩個字符以上的ASCII英文或數字，並在中間可夾雜「.」、「_」或「-」。
        const string EmailPattern = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$";
        /// <summary>
        /// Measured in UTF-8: an ASCII character costs 1 byte and most CJK characters 3.
        /// </summary>
        [Tooltip("最大位元數")] [SerializeField] private int maxBytes;
        [Tooltip("過濾掉空白")] [SerializeField] private bool filterWhiteSpace;
        [Tooltip("開啟同步")] [SerializeField] private bool sync;

        #endregion

        #region Method

        private void Start()
        {
            if (sync)
            {
                input.onEndEdit.AddListener(OnEndEdit);
            }

            input.onValidateInput += OnValidateInput;
            input.onValueChanged.AddListener(OnValueChanged);
            // Reports the initial state once listeners are attached, so subscribers must be set
            // before Start to receive it.
            ContentChangedAction?.Invoke(GetMessage(), GetRemainingSize());
        }

        public void SetMessage(string value)
        {
            input.text = value;
        }

        public string GetMessage()
        {
            return input.text;
        }

        public bool ValidateEmail()
        {
            // Fields of any other content type always pass.
            return input.contentType != InputField.ContentType.EmailAddress || Validate(input.text);
        }

        #region Private

        private char OnValidateInput(string s, int index, char addedChar)
        {
            // With maxBytes 10 and 8 bytes used, a 3-byte character is refused (2 < 3) while an
            // ASCII letter is accepted.
            if (IsOverflow() || GetRemainingSize() < Encoding.UTF8.GetByteCount(addedChar.ToString()))
            {
                // Returning '\0' makes InputField discard the character.
                return '\0';
            }
            
            if (!filterWhiteSpace)
            {
                return addedChar;
            }

            if (char.IsWhiteSpace(addedChar))
            {
                return '\0';
            }

            return addedChar;
        }

        private void OnValueChanged(string s)
        {
            ContentChangedAction?.Invoke(GetMessage(), GetRemainingSize());
        }

        /// <summary>
        /// 計算目前輸入字元位元數
        /// </summary>
        /// <returns></returns>
        private int GetRemainingSize()
        {
            var bytes = Encoding.UTF8.GetByteCount(input.text);
            return maxBytes - bytes;
        }

        /// <summary>
        /// 是否已經超出字數
        /// </summary>
        /// <returns></returns>
        private bool IsOverflow()
        {
            return GetRemainingSize() <= 0;
        }
        
        private void OnEndEdit(string value)
        {
            string src = input.textComponent.text;
            // Assigns only when the two differ, so an equal value triggers no further change
            // event.
            if(src.Equals(value))
            {
                return;
            }
            input.text = src;
        }

        /// <summary>
        /// 驗證email字串是否符合格式
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        private static bool Validate(string email)
        {
            return Regex.IsMatch(email, EmailPattern);
        }

        #endregion

        #endregion
    }
}
