/*
 * Defines the exceptions that the distributor raises. Each subclass fixes its own message text and
 * fault level, then passes them to ZwException through one shared constructor. Per-element
 * failures go through HandleZwException, where Notify decides whether distribution goes on or
 * stops with ZwMigrateAbortDistributingException. Because every type here derives from
 * MigratorDistributorException, ThreadingDelegate catches them all in its first catch block.
 */
using System;
using ZwBase;

namespace WelroVex.Distributor
{
    public class MigratorDistributorException : ZwBase.ZwException
    {
        /// <summary>
        /// Every subclass comes through here, so the first two ZwException arguments are always
        /// empty strings and only the description and level vary.
        /// </summary>
        public MigratorDistributorException(string desc, FaultLevel fl)
            : base("", "", desc, fl)
        {
        }
    }
    public class InvalidInputPackException : MigratorDistributorException
    {
        public InvalidInputPackException(string desc)
            : base(desc, FaultLevel.kError)
        {

        }
    }
    public class DirectoryInfoVersionException : MigratorDistributorException
    {
        public DirectoryInfoVersionException()
            : base("unexpected package version", FaultLevel.kError)
        {
        }
    }
    public class DirectoryAccessFailException : MigratorDistributorException
    {
        public DirectoryAccessFailException(string path)
            : base(String.Format("unable to access directory \n\"{0}\"", path), FaultLevel.kWarning)
        {
        }
    }
    public class UnsupportedMigMethodException : MigratorDistributorException
    {
        public UnsupportedMigMethodException(string desc)
            : base(desc, FaultLevel.kWarning)
        {
        }
    }
    /// <summary>
    /// Raised at kCaution, the mildest level used in this file; directory and path problems use
    /// kWarning, and pack or abort problems use kError.
    /// </summary>
    public class FileNotOverwirteException : MigratorDistributorException
    {
        public FileNotOverwirteException(string file)
            : base(String.Format("file :\"{0}\" has already existed", file), FaultLevel.kCaution)
        {
        }
    }
    public class IligelDirectoryNameException : MigratorDistributorException
    {
        public IligelDirectoryNameException(string dir)
            : base(String.Format("unsupported directory name \"{0}\"", dir), FaultLevel.kWarning)
        {
        }
    }
    public class UnauthorizedAccessDirectoryException : MigratorDistributorException
    {
        public UnauthorizedAccessDirectoryException(string dir)
            : base(String.Format("unauthorized to access directory \"{0}\"", dir), FaultLevel.kWarning)
        {
        }
    }
    public class StorageDeviceHasBeenRemovedException : MigratorDistributorException
    {
        public StorageDeviceHasBeenRemovedException(string root)
            : base(String.Format("storage device:\"{0}\" may have been removed", root), FaultLevel.kWarning)
        {
        }
    }
    public class AccessReadonlyDirectoryException : MigratorDistributorException
    {
        public AccessReadonlyDirectoryException(string dir)
            : base(String.Format("unable to access directory: \"{0}\", it is readonly or the storage device has been removed", dir), FaultLevel.kWarning)
        {
        }
    }
    /// <summary>
    /// The message always reports the path as too long, whatever the caller's reason for raising
    /// it.
    /// </summary>
    public class InvalidFileNameException : MigratorDistributorException
    {
        public InvalidFileNameException(string fileName)
            : base(String.Format("file path: \"{0}\" is too long", fileName), FaultLevel.kWarning)
        {
        }
    }
    /// <summary>
    /// Thrown by HandleZwException and HandleSysException. SubDistribute rethrows it after running
    /// EndConfig and Dispose.
    /// </summary>
    public class ZwMigrateAbortDistributingException : MigratorDistributorException
    {
        public ZwMigrateAbortDistributingException()
            : base("distributing was aborted!", FaultLevel.kError)
        {
        }
    }
}
