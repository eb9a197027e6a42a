/*
 * Masks or detects listed words in text using two lists: a sensitive list whose matches get
 * masked, and a significant list whose matched positions are exempt. Parse loads either list from
 * newline-separated text. Replace and ContainSensitiveWord both lowercase the content, ask each
 * list for the character positions it matches, and act only on sensitive positions the significant
 * list does not also cover. List entries are stored as given, so only lowercase entries can match
 * the lowercased content.
 */
using System;
using System.Text;

namespace Fenranor.Infrastructure.SensitiveWord
{
    public class SensitiveWordHandler
    {
        public enum EType
        {
            Sensitive,
            Significant
        }

        private readonly SensitiveWords _sensitiveWords;
        private readonly SensitiveWords _significantWords;
        /// <summary>
        /// Shared by every Replace call and cleared at the end of each.
        /// </summary>
        private readonly StringBuilder _stringBuilder;

        public SensitiveWordHandler()
        {
            _sensitiveWords = new SensitiveWords();
            _significantWords = new SensitiveWords();
            _stringBuilder = new StringBuilder();
        }

        public void Parse(EType type, string text)
        {
            // Blank lines are dropped and each remaining line is one word; calling Parse again for
            // the same type adds to the existing list instead of replacing it.
            var words = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            switch (type)
            {
                case EType.Sensitive:
                    _sensitiveWords.Init(words);
                    break;
                case EType.Significant:
                    _significantWords.Init(words);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public string Replace(string content, char replaceValue = '*', int replaceMax = 4)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            var lowerCase = content.ToLower();
            var sensitiveNodes = _sensitiveWords.GetNodes(lowerCase);
            var significantNodes = _significantWords.GetNodes(lowerCase);
            // Starting at -2 keeps the first masked position, even 0, from counting as adjacent to
            // a previous one.
            var preIndex = -2;
            var counter = 0;
            var removeCount = 0;
            _stringBuilder.Append(content);
            foreach (var index in sensitiveNodes)
            {
                if (significantNodes.Contains(index)) continue;

                // removeCount shifts original positions left by the characters already deleted
                // from the builder.
                var nextIndex = index - removeCount;
                // Consecutive positions form a run capped at replaceMax mask characters: with
                // replaceMax 4, six adjacent sensitive characters leave four mask characters and
                // the last two are deleted.
                if (nextIndex.Equals(preIndex + 1))
                {
                    counter++;
                    if (counter < replaceMax)
                    {
                        _stringBuilder[nextIndex] = replaceValue;
                        preIndex = nextIndex;
                    }
                    else
                    {
                        // Deleting shrinks the builder, so preIndex steps back one to keep the
                        // next original position adjacent.
                        _stringBuilder.Remove(nextIndex, 1);
                        preIndex = nextIndex - 1;
                        removeCount++;
                    }
                }
                else
                {
                    _stringBuilder[nextIndex] = replaceValue;
                    counter = 0;
                    preIndex = nextIndex;
                }
            }

            var result = _stringBuilder.ToString();
            _stringBuilder.Clear();
            return result;
        }

        public bool ContainSensitiveWord(string content)
        {
            // Null or empty content reports true, whereas Replace returns such content unchanged.
            if (string.IsNullOrEmpty(content)) return true;
            var contain = false;
            var lowerCase = content.ToLower();
            var sensitiveNodes = _sensitiveWords.GetNodes(lowerCase);
            var significantNodes = _significantWords.GetNodes(lowerCase);
            foreach (var index in sensitiveNodes)
            {
                if (!significantNodes.Contains(index))
                {
                    contain = true;
                    break;
                }
            }

            return contain;
        }
    }
}
