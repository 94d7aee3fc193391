/*
 * Stand-in for the maker's logging library, which no package registry serves. It holds only what
 * the property store calls: a logger per class, named after that class, whose Debug, Info, Warn
 * and Error methods each write one line to standard error with the level, the logger's name, the
 * formatted message and, for the Error overload, the exception.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace VALVAVEL.Core.Diagnostics.LoggingV4
{
    public static class LogManager
    {
        /// <summary>
        /// Names the logger after the class whose code calls this, usually its static initializer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Logger GetCurrentClassLogger()
        {
            return new Logger(new StackFrame(1, false).GetMethod().DeclaringType.FullName);
        }
    }

    public sealed class Logger
    {
        private readonly string _name;

        internal Logger(string name)
        {
            _name = name;
        }

        public void Debug(string format, params object[] args)
        {
            Write("DEBUG", null, format, args);
        }

        public void Info(string format, params object[] args)
        {
            Write("INFO", null, format, args);
        }

        public void Warn(string format, params object[] args)
        {
            Write("WARN", null, format, args);
        }

        public void Error(string format, params object[] args)
        {
            Write("ERROR", null, format, args);
        }

        public void Error(Exception x, string format, params object[] args)
        {
            Write("ERROR", x, format, args);
        }

        private void Write(string level, Exception x, string format, object[] args)
        {
            var message = string.Format(CultureInfo.InvariantCulture, format, args);
            if (x != null)
            {
                message += " | " + x.GetType().FullName + ": " + x.Message;
            }
            Console.Error.WriteLine("{0} {1}: {2}", level, _name, message);
        }
    }
}
