using System;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
    /// <summary>
    /// Класс описывает ошибку, когда ошибка произошла при отправке запроса
    /// </summary>
    [Serializable]
    public class ExSenderError : ExCommunicatorError
    {
        // Конструктор для работы с remoting - переопределение унаследованной 
        // защищенной версии
        protected ExSenderError(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Конструктор по умолчанию- вызывает версию базового класса
        /// </summary>
        /// <param name="message">Строка с описанием ошибки</param>
        public ExSenderError(string message)
            : base(message)
        {
        }
       
    }

}
