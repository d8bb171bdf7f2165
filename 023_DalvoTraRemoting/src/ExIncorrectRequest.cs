using System;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
    /// <summary>
    /// Класс описывает ошибку, возникающую при не правильном request-е
    /// </summary>
    [Serializable]
    public class ExIncorrectRequest : ExSenderError
    {
        // Конструктор для работы с Remoting - переопределение унаследованной 
        // защищенной версии
        protected ExIncorrectRequest(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Конструктор по умолчанию - вызывает версию базового класса
        /// </summary>
        /// <param name="message">Строка с описанием ошибки</param>
        public ExIncorrectRequest(string message)
            : base(message)
        {
        }
    }
}
