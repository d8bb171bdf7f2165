using System;
using System.Runtime.Serialization;

namespace DalvoTra.Remoting
{
    /// <summary>
    /// Класс описывает базовый класс для всех исключений
    /// </summary>
    [Serializable]
    public class ExCommunicatorError : Exception
    {
        // Конструктор для работы с remoting - переопределение унаследованной 
        // защищенной версии
        protected ExCommunicatorError(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


        /// <summary>
        /// Конструктор по умолчанию -  вызывает версию базового класса
        /// </summary>
        /// <param name="message">Строка с описанием ошибки</param>
        public ExCommunicatorError(string message)
            : base(message)
        {
        }

    }
}
