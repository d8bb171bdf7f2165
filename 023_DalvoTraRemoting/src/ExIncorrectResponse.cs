using System;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
    /// <summary>
    /// Класс описывает ошибку, возникающую при не правильном response-е
    /// </summary>
    [Serializable]
    public class ExIncorrectResponse : ExReceiverError
    {
        // Конструктор для работы с remoting - переопределение унаследованной 
        // защищенной версии
        protected ExIncorrectResponse(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Конструктор по умолчанию - вызывает версию базового класса
        /// </summary>
        /// <param name="message">Строка с описанием ошибки</param>
        public ExIncorrectResponse(string message)
            :base(message)
        {
            
        }
    }
}
