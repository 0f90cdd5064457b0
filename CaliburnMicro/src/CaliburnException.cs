/*
 * An exception that carries an object, an argument array and a method name alongside its message
 * and inner exception.
 */
using System;

namespace Caliburn.Micro
{
    [Serializable]
    public class CaliburnException : Exception
    {

        public CaliburnException() { }
        public CaliburnException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Neither constructor sets these; callers assign them afterwards.
        /// </summary>
        public object obj { get; set; }
        public object[] parameters { get; set; }
        public string Method { get; set; }
    }
}
