/*
 * Managed copies of Win32 file-API definitions: the SECURITY_ATTRIBUTES and OVERLAPPED structures,
 * file attribute and flag bits, generic access rights, creation dispositions, share-mode bits, and
 * a set of wait results and exception status codes.
 */
using System;

namespace Valmebex.Win32
{
    #region Structures

    public struct SecurityAttributes 
    {

        /// <summary>
        /// Callers set this to the structure's size in bytes, as SECURITY_ATTRIBUTES requires.
        /// </summary>
        public uint Length;

        public IntPtr SecurityDescriptor;

        /// <summary>
        /// A bool field marshals as a four-byte Win32 BOOL by default.
        /// </summary>
        public bool bInheritHandle;
    }

  
    public struct OVERLAPPED 
    {
       public UIntPtr Internal;

       public UIntPtr InternalHigh;

       /// <summary>
       /// Offset and OffsetHigh are the low and high 32 bits of the file position: position
       /// 0x100000010 gives Offset 0x10 and OffsetHigh 1.
       /// </summary>
       public UInt32 Offset;

       public UInt32 OffsetHigh;

       public IntPtr hEvent;
    }

    #endregion

    #region Enumerations

    [Flags]
    public enum FileAttributes : int
    {
        None = 0x0,

        ReadOnly = 0x1,

        Hidden = 0x2,

        System = 0x4,

        Directory = 0x10,

        Archive = 0x20,

        Encrypted = 0x40,

        Normal = 0x80,

        Temporary = 0x100,

        SparseFile = 0x200,

        ReparsePoint = 0x400,

        Compressed = 0x800,

        Offline = 0x1000,

        NotContentIndexed = 0x2000,
        
        /// <summary>
        /// Requests overlapped, asynchronous I/O, in which reads and writes take an OVERLAPPED
        /// structure.
        /// </summary>
        FileFlagOverlapped = 0x40000000
    }
 
    /// <summary>
    /// The underlying type is long because 0x80000000 does not fit in a signed int.
    /// </summary>
    [Flags]
    public enum GenericRights : long
    {
        Read = 0x80000000,
        Write = 0x40000000,
        Execute = 0x20000000,
        All = 0x10000000
    }

    public enum CreationDisposition : int
    {
        CreateNew = 1,
  
        CreateAlways = 2,
        
        OpenExisting = 3,
        
        OpenAlways = 4,
        
        TruncateExisting = 5
    }

    /// <summary>
    /// Values up to 0x103 are wait results and STATUS_PENDING. The 0x8 and 0xC prefixes mark
    /// NTSTATUS warning and error codes, which need an unsigned underlying type.
    /// </summary>
    internal enum Status : uint
    {
        Wait0 = 0, 
        AbandonedWait0 = 0x80,
        UserAPC = 0xC0,
        TimeOut = 0x102,
        Pending = 0x103,
        SegmentNotification = 0x40000005,
        GuardPageViolation = 0x80000001,
        DataTypeMisalignment = 0x80000002,
        Breakpoint = 0x80000003,
        SingleStep = 0x80000004,
        AccessViolation = 0xC0000005,
        InPageError = 0xC0000006,
        InvalidHandle = 0xC0000008,
        NoMemory = 0xC0000017,
        IllegalInstruction = 0xC000001D,
        NoncontinuableException = 0xC0000025,
        InvalidDisposition = 0xC0000026,
        ArrayBoundsExceeded = 0xC000008C,
        FloatDenormalOperand = 0xC000008D,
        FloatDivideByZero = 0xC000008E,
        FloatEnexactResult = 0xC000008F,
        FloatInvalidOperation = 0xC0000090,
        FloatOverflow = 0xC0000091,
        FloatStackCheck = 0xC0000092,
        FloatUnderflow = 0xC0000093,
        IntegerDivideByZero = 0xC0000094,
        IntegerOverflow = 0xC0000095,
        PrivilegedInstruction = 0xC0000096,
        StackOverflow = 0xC00000FD,
        ControlCExit = 0xC000013A,
        FloatMultipleFaults = 0xC00002B4,
        FloatMultipleTraps = 0xC00002B5,
        IllegalVLMReference = 0xC00002C0
    }

    /// <summary>
    /// Bits combine with |, and a share mode of 0, which no member names, opens the file
    /// exclusively.
    /// </summary>
    [Flags]
    public enum ShareMode
    {
        Read = 1,
        Write = 2,
        Delete = 4,
    }

    #endregion

}
