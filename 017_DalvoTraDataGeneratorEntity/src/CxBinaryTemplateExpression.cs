/*
 * Builds the display text for a binary template expression from its Comments, replacing a %Length%
 * placeholder with a size in G, M, K or bytes. If the length is zero, the list element holding the
 * placeholder is cut out instead. The rest of the arguments are then filled in by the base class.
 */
using System;
using System.Collections.Generic;

using DalvoTra.DataGenerator.Entity;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxBinaryTemplateExpression : CxTemplateExpression
    {
        /// <summary>
        /// Argument name, used both to look up the value and to build the %Length% placeholder.
        /// </summary>
        private const string LENGTH_ARGUMENT = "Length";

        public CxBinaryTemplateExpression(CxTemplate template, string alternativeName)
            : base(template, alternativeName)
        {
        }

        protected override string GetDisplayExpression()
        {
            string tempComments = Comments;
            if (tempComments.IndexOf(string.Format("%{0}%", LENGTH_ARGUMENT)) > -1)
            {
                // A missing or unparsable value gives 0, which takes the removal branch below.
                int lLength = CxUtils.ParseInt(this[LENGTH_ARGUMENT], 0);

                string lLengthString = "";
                if (lLength != 0)
                {
                    int tempQuantity = 0;

                    // Integer division picks the largest whole unit, so 5000000 gives 5000000 /
                    // 1048576 = 4, shown as "4M", and 1536 gives "1K"; the remainder is dropped.
                    tempQuantity = lLength / (1024 * 1024 * 1024);
                    if (tempQuantity > 0)
                    {
                        lLengthString = Convert.ToString(tempQuantity) + "G";
                    }
                    else
                    {
                        tempQuantity = lLength / (1024 * 1024);
                        if (tempQuantity > 0)
                        {
                            lLengthString = Convert.ToString(tempQuantity) + "M";
                        }
                        else
                        {
                            tempQuantity = lLength / (1024);
                            if (tempQuantity > 0)
                            {
                                lLengthString = Convert.ToString(tempQuantity) + "K";
                            }
                            else
                            {
                                lLengthString = Convert.ToString(lLength) + " byte(s)";
                            }
                        }
                    }
                }
                else
                {
                    // The length is not set, so the placeholder can be removed.
                    int tempArgumentIndex, tempNextIndex;

                    // Both indexes start at the placeholder; one then moves back to the previous
                    // separator and the other forward to the next one.
                    tempArgumentIndex = tempNextIndex = tempComments.IndexOf(string.Format("%{0}%", LENGTH_ARGUMENT));

                    tempArgumentIndex = tempComments.LastIndexOfAny(new char[] { ',', ';' }, tempArgumentIndex);
                    if (tempArgumentIndex <= -1)
                    {
                        // In Template Variable Name the first element that begins with ':' is the DataType
                        // but not necessarily separated from the name with ',' or ';'
                        tempArgumentIndex = tempComments.LastIndexOfAny(new char[] { ':' }, tempNextIndex);
                    }

                    // Takes the first ',' or ';' at or after the placeholder start. In "a,
                    // %Length%, b" the previous comma is at 1 and this one at 11, so Remove(2, 10)
                    // leaves "a, b".
                    tempNextIndex = tempComments.IndexOfAny(new char[] { ',', ';' }, tempNextIndex);

                    if (tempArgumentIndex > -1)
                    {
                        if (tempNextIndex > -1)
                        {
                            // Remove the element between the commas plus one comma.
                            tempComments = tempComments.Remove(tempArgumentIndex + 1, tempNextIndex - tempArgumentIndex);
                        }
                        else
                        {
                            // Remove everything from the comma to the end.
                            tempComments = tempComments.Remove(tempArgumentIndex, tempComments.Length - tempArgumentIndex);
                        }
                    }
				}
				// When the length was zero, this is an empty string, so any placeholder that was
				// not cut out above simply disappears.
				tempComments = tempComments.Replace(string.Format("%{0}%", LENGTH_ARGUMENT), lLengthString);
            }

            // Runs only after the length placeholder is handled, so the base replacement never
            // sees it.
            return ReplaceArgumentsWithValues(tempComments, NxDisplayType.Text);
        }
    }
}
