/*
 * Indexes a word list per character code in fixed 65,535-entry tables, so scanning text can skip
 * most positions before any substring lookup, and returns the set of content positions covered by
 * matches. For each char it records which of the first seven word positions it occurs at (bit 7
 * for any later position), which word lengths start with it (lengths 8 and up share one bit), the
 * longest word starting with it capped at 255, and whether any word ends with it. GetNodes walks
 * the content using these tables and confirms multi-character candidates against the exact word
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fenranor.Infrastructure.SensitiveWord
{
    public class SensitiveWords
    {
        /// <summary>
        /// Exact words, consulted only after the per-character filters let a candidate through.
        /// </summary>
        private readonly HashSet<string> _words; //要查詢的詞語庫

        /// <summary>
        /// 模組資料庫依據第0字索引，取出該字元是否第N位是否存在，如果是第0位，則返回1。
        /// 例如：假設一個詞語的長度為15，則第7到14位與8需要進行匹配次數
        /// position = _positionInAllWords[0]
        /// position & 128 = 128時，才需要進行Contains匹配
        /// lengthFilter = _lengthStartWithKey[0]
        /// lengthFilter & 8 = 8時，才需要進行Contains匹配
        /// </summary>
        private readonly byte[] _positionInAllWords;

        /// <summary>
        /// 指定索引，該字元是否具有1、2、4、8、16、32、64、128、255(其他)個字
        /// </summary>
        private readonly byte[] _lengthStartWithKey;

        /// <summary>
        /// 指定索引，該字元所開頭的最高長度
        /// </summary>
        private readonly byte[] _maxLengthStartWithKey;


        /// <summary>
        /// 索引下是否為敏感字結尾
        /// </summary>
        private readonly BitArray _isWordEndWithKey;

        public SensitiveWords()
        {
            _words = new HashSet<string>();

            _positionInAllWords = new byte[ushort.MaxValue];
            _lengthStartWithKey = new byte[ushort.MaxValue];
            _maxLengthStartWithKey = new byte[ushort.MaxValue];

            _isWordEndWithKey = new BitArray(ushort.MaxValue);
        }

        public void Init(string[] words)
        {
            // An empty array leaves every table untouched; null and empty entries are skipped
            // individually below.
            if (words.Length == 0) return;

            // Positions 0 to 6 get their own bit; position 7 and every later position share bit 7
            // (value 128).
            const int maxIndexInAllwords = 7;
            const int defaultAllWordsWith = 128;
            // Lengths above 8 fold into the length-8 bit.
            const int maxLengthStartWithKey = 8;

            foreach (var word in words)
            {
                if (string.IsNullOrEmpty(word)) continue;
                var length = word.Length;
                for (var i = 0; i < length; i++)
                {
                    //建立各字元第0~6位索引
                    if (i < maxIndexInAllwords)
                    {
                        // For the word "abc", 'a' gets bit 0 (1), 'b' bit 1 (2) and 'c' bit 2 (4)
                        // in its own entry.
                        _positionInAllWords[word[i]] |= (byte)(1 << i);
                    }
                    //第7位之後
                    else
                    {
                        _positionInAllWords[word[i]] |= defaultAllWordsWith;
                    }
                }

                //因為ushort轉byte，_lengthStartWithKey、_maxLengthStartWithKey限制255，(ushort)255屬於其他
                var lengthStartWithKey = Math.Min(maxLengthStartWithKey, length);
                // Lengths over 255 are stored as 255, which ContainsStartWithIndex treats as no
                // length cap.
                var maxLengthWithKey = Math.Min(byte.MaxValue, length);
                var startWithChar = word[0];
                var endWithChar = word[length - 1];

                // A word of length 3 sets bit 2 (value 4) and any word of 8 or more sets bit 7
                // (128); bit 0 marks a one-character word starting with this char.
                _lengthStartWithKey[startWithChar] |= (byte)(1 << (lengthStartWithKey - 1)); //模組開球字庫
                if (_maxLengthStartWithKey[startWithChar] < maxLengthWithKey)
                {
                    _maxLengthStartWithKey[startWithChar] = (byte)maxLengthWithKey;
                }

                // Only the final character is marked, and a char can end one word while sitting
                // inside another, so the set lookup still confirms each candidate.
                _isWordEndWithKey[endWithChar] = true; //比對此字串是否為結束字

                if (!_words.Contains(word))
                {
                    _words.Add(word);
                }
            }
        }

        /// <summary>
        /// 檢查content是否為敏感字串
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public HashSet<int> GetNodes(string content)
        {
            // Holds content positions, not words: a matched word adds every index from its first
            // to its last character.
            var filter = new HashSet<int>();

            var contentLength = content.Length;
            for (var start = 0; start < contentLength; start++)
            {
                // FindFirstIndex jumps to the next char that starts some word; the loop's start++
                // then resumes one past it, so matches beginning inside an earlier match are also
                // found.
                start = FindFirstIndex(content, start);
                if (start >= contentLength) return filter;

                // When a one-character word starts with this char, only this position is added and
                // longer words starting here are not tried; with words "a" and "ab", content "ab"
                // marks position 0 alone.
                if (HasOneStartWithIndex(content, start))
                {
                    filter.Add(start);
                }
                else
                {
                    // Only the shortest listed word starting here is found, because
                    // ContainsStartWithIndex returns at the first confirmed end.
                    if (ContainsStartWithIndex(content, start, out var end))
                    {
                        var length = end - start + 1;
                        for (var i = 0; i < length; i++)
                        {
                            var index = start + i;
                            filter.Add(index);
                        }
                    }
                }
            }

            return filter;
        }

        /// <summary>
        /// 找到第一個被設定敏感字的起始索引
        /// </summary>
        /// <param name="content"></param>
        /// <param name="currentIndex"></param>
        /// <returns></returns>
        private int FindFirstIndex(string content, int currentIndex)
        {
            for (int contentLength = content.Length; currentIndex < contentLength; currentIndex++)
            {
                var startWithChar = content[currentIndex];
                if (_maxLengthStartWithKey[startWithChar] > 0)
                {
                    break;
                }
            }

            return currentIndex;
        }

        /// <summary>
        /// 檢查該敏感字是否存在
        /// </summary>
        /// <param name="content"></param>
        /// <param name="currentIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        private bool ContainsStartWithIndex(string content, int currentIndex, out int endIndex)
        {
            // Left at 0 whenever no word is confirmed.
            endIndex = 0;
            var contentSurplusLength = content.Length - currentIndex;
            // i is the offset of the candidate's last char, so candidates run from two chars up to
            // the end of the content; the one-char case belongs to HasOneStartWithIndex.
            for (int i = 1; i < contentSurplusLength; i++)
            {
                var maxLengthWithKey = _maxLengthStartWithKey[content[currentIndex]];
                // Stops once i reaches the longest word length for the start char: a max length of
                // 3 allows i of 1 and 2 only, while a stored 255 leaves no cap.
                if (i >= maxLengthWithKey && maxLengthWithKey < byte.MaxValue) return false;

                var aChar = content[currentIndex + i];
                // A char never seen at position i in any word ends the search at once.
                if (!IsNthOfChar(aChar, i)) return false;

                if (IsEndOfChar(aChar))
                {
                    // The exact lookup keeps chars from different words from combining into a
                    // match that no single word forms.
                    var isContains = _words.Contains(content.Substring(currentIndex, i + 1));
                    if (isContains)
                    {
                        endIndex = currentIndex + i;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 檢查當前索引是否具有開始的敏感字，如果含有則使用，不會進行後面的contains匹配
        /// </summary>
        /// <param name="content">原始字串</param>
        /// <param name="currentIndex">該先檢測的敏感字索引</param>
        /// <returns></returns>
        private bool HasOneStartWithIndex(string content, int currentIndex)
        {
            var start = content[currentIndex];
            // Bit 0 (value 1) is set only by one-character words.
            return (_lengthStartWithKey[start] & 1) == 1;
        }

        /// <summary>
        /// 模組是與內容fail in索引的第nth位是否是同一個字元
        /// </summary>
        /// <param name="char"></param>
        /// <param name="nth"></param>
        /// <returns></returns>
        private bool IsNthOfChar(char @char, int nth)
        {
            var position = _positionInAllWords[@char];
            // For nth of 8 or more the shift exceeds a byte and the cast yields 0, so the check
            // passes for any char at those offsets.
            var defaultWith = (byte)(1 << nth);
            return (position & defaultWith) == defaultWith;
        }

        /// <summary>
        /// 判斷是否為結尾字
        /// </summary>
        /// <param name="char"></param>
        /// <returns></returns>
        private bool IsEndOfChar(char @char)
        {
            return _isWordEndWithKey[@char];
        }
    }
}
