using System;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
    /// <summary>
    /// Класс описывает внутреннюю ошибку сервера
    /// </summary>
    [Serializable]
    public class ExReceiverError : ExCommunicatorError
    {     

        // Конструктор для работы с Remoting - переопределение унаследованной 
        // защищенной версии
        protected ExReceiverError(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


        /// <summary>
        /// Конструктор по умолчанию -  вызывает версию базового класса
        /// </summary>
        /// <param name="message">Строка с описанием ошибки</param>
        public ExReceiverError(string message)
            : base("Internal server error:" + message + ".\r\n Connection is closed")
        {
        }
    }
}
