// Stand-in for the CAD maker's ZwBase library, which cannot be had: only the members WelroVex calls.
using System;

namespace ZwBase
{
    /// <summary>
    /// The answer a media gives when an exception is reported to it.
    /// </summary>
    public enum ExceptionResult
    {
        // The media took no decision.
        unused = 0,
        // Go on with the next step.
        En_SingleStep = 1,
        // Stop the running operation.
        abort = 2,
        kAbort = abort,
        En_Escape = abort
    }

    /// <summary>
    /// How grave a fault is. Names that mean the same level share one value.
    /// </summary>
    public enum FaultLevel
    {
        // Frame level 0: an event (a caution is logged as an event).
        En_FrameLevel0 = 0,
        kCaution = En_FrameLevel0,
        // Frame level 1: a warning.
        En_FrameLevel1 = 1,
        kWarning = En_FrameLevel1,
        // Frame level 2: an error.
        En_FrameLevel2 = 2,
        Error = En_FrameLevel2,
        kError = En_FrameLevel2,
        ErrorOperateInvalid = En_FrameLevel2,
        Critical = 3,
        Fatal = 4,
        // The user broke the operation off.
        Break = 5
    }

    public interface IException
    {
        string Description { get; }
        FaultLevel Level { get; }
    }

    /// <summary>
    /// Where exceptions and log lines are reported to.
    /// </summary>
    public interface IExceptionMedia
    {
        ExceptionResult Noise(IException e);
        ExceptionResult SystemNoise(Exception e);
        void RecordSilently(IException e);
        void RecordEvent(string message);
        void RecordWarning(string message);
        void RecordError(string message);
    }

    public class ZwException : Exception, IException
    {
        private readonly FaultLevel m_level;

        public ZwException(string className, string method, string description, FaultLevel level)
            : this(className, method, description, level, null)
        {
        }

        protected ZwException(string className, string method, string description, FaultLevel level, Exception inner)
            : base(description, inner)
        {
            m_level = level;
            // The object and method that raised the fault.
            if (!string.IsNullOrEmpty(className))
                Source = string.IsNullOrEmpty(method) ? className : className + "." + method;
        }

        public string Description
        {
            get { return Message; }
        }

        public FaultLevel Level
        {
            get { return m_level; }
        }

        /// <summary>
        /// Hands the exception to the media and returns its answer; no media, no answer.
        /// </summary>
        public ExceptionResult Notify(IExceptionMedia media)
        {
            return media == null ? ExceptionResult.unused : media.Noise(this);
        }

        /// <summary>
        /// Records the exception in the media's log without bothering the user.
        /// </summary>
        public void Log(IExceptionMedia media)
        {
            if (media != null)
                media.RecordSilently(this);
        }

        /// <summary>
        /// Raises the exception to the media.
        /// </summary>
        public ExceptionResult Emerge(IExceptionMedia media)
        {
            return media == null ? ExceptionResult.unused : media.Noise(this);
        }
    }

    public class LogicalException : ZwException
    {
        public LogicalException(string className, string method, string description)
            : base(className, method, description, FaultLevel.Error)
        {
        }
    }

    public class InvalidArgException : ZwException
    {
        public InvalidArgException(string className, string method, string description)
            : base(className, method, description, FaultLevel.Error)
        {
        }
    }

    public class FileNotExistsException : ZwException
    {
        public FileNotExistsException(string className, string method, string description)
            : base(className, method, description, FaultLevel.Error)
        {
        }
    }

    public class FeaturesNotSupportedException : ZwException
    {
        public FeaturesNotSupportedException(string className, string method, string description)
            : base(className, method, description, FaultLevel.Error)
        {
        }
    }

    public class AssemblyException : ZwException
    {
        public AssemblyException(string className, string method, string description)
            : base(className, method, description, FaultLevel.Fatal)
        {
        }
    }

    /// <summary>
    /// Carries a system exception as a ZwException; its description is the inner message.
    /// </summary>
    public class SystemExceptionCarrier : ZwException
    {
        public SystemExceptionCarrier(string className, string method, FaultLevel level, Exception inner)
            : base(className, method, inner == null ? "system exception" : inner.Message, level, inner)
        {
        }
    }
}
