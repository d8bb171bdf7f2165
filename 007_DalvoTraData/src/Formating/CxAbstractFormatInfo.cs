/*
 * Base for converters that turn values of ConvertedType to and from strings, with Decode reading a
 * format mask and Encode producing one.
 */
using System;

namespace DalvoTra.Data.Formating {
    public abstract class CxAbstractFormatInfo {
        public abstract Type ConvertedType {
            get;
        }
        public abstract void Decode(string formatMask);
        public abstract string Encode();
        public abstract string ConvertToString(object obj);
        public abstract object ConvertToObject(string str, IxMessager messager);

        public CxAbstractFormatInfo() {
        }
    }
}
