using System;
using Serilog;
using Serilog.Events;

namespace Plugin.App.Attributes
{
    /// <summary>
    /// Логирует исключение метода и не выпускает его наружу: тело метода оборачивает weaver (stubs/LogExceptions.Fody)
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class LogExceptionsAttribute : Attribute
    {
        private readonly string _messageTemplate;
        private readonly LogEventLevel _level;

        public LogExceptionsAttribute(string messageTemplate, LogEventLevel level)
        {
            _messageTemplate = messageTemplate;
            _level = level;
        }

        public void OnException(string method, Exception exception)
        {
            Log.Write(_level, exception, _messageTemplate, method, exception);
        }
    }
}
