/*
 * Converts booleans to "1" and "0" and back; the mask is always "0/1", so Decode ignores its
 * argument.
 */
using System;

namespace DalvoTra.Data.Formating {
    public class CxBooleanFormatInfo : CxAbstractFormatInfo {
        public override Type ConvertedType {
            get { return typeof(bool); }
        }

        public CxBooleanFormatInfo() {
        }

        public override void Decode(string formatMask) {
            
        }
        public override string Encode() {
            return "0/1";
        }
        public override string ConvertToString(object obj) {
            if ((bool)obj)
                return "1";
            return "0";
        }
        /// <summary>
        /// Only text that trims to "0" becomes false; anything else, including "" or "false", reads
        /// as true.
        /// </summary>
        public override object ConvertToObject(string str, IxMessager messager) {
            if (str.Trim() == "0")
                return false;
            return true;
        }
    }
}
