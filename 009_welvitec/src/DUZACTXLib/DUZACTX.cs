/*
 * Declares two COM enums for the unzip library: the actions a caller can request and the response
 * codes that come back. The TypeIdentifier attributes mark them as embedded interop types, which
 * the runtime matches by library GUID and type name rather than by assembly.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DUZACTXLib
{
    [TypeIdentifier("0fb90dc1-97d1-11d1-87c0-444553540000", "DUZACTXLib.DUZACTION")]
    public enum DUZACTION
    {
        /// <summary>
        /// Members are numbered from 0 in order, so UNZIP_EXTRACT is 8 and UNZIP_FILETOMEM_STREAM
        /// is 11.
        /// </summary>
        UNZIP_NOACTION,
        UNZIP_COUNTALLZIPMEMBERS,
        UNZIP_GETNEXTZIPINFO,
        UNZIP_COUNTNAMEDZIPMEMBERS,
        UNZIP_GETNEXTNAMEDZIPINFO,
        UNZIP_GETCOMMENTSIZE,
        UNZIP_GETCOMMENT,
        UNZIP_GETINDEXEDZIPINFO,
        UNZIP_EXTRACT,
        UNZIP_FILETOMEM,
        UNZIP_MEMTOMEM,
        UNZIP_FILETOMEM_STREAM
    }

    [TypeIdentifier("0fb90dc1-97d1-11d1-87c0-444553540000", "DUZACTXLib.UNZIPRESPONSE")]
    public enum UNZIPRESPONSE
    {
        UE_OK,
        /// <summary>
        /// An unset member is one more than the one before it, so UE_STRUCT is 3, UE_SAMEVOL is 12,
        /// UE_OPEN is 29 and UE_DISKFULL is 50.
        /// </summary>
        UE_EOF = 2,
        UE_STRUCT,
        UE_MEM1,
        UE_MEM2,
        UE_NOFILE = 9,
        UE_BORED = 11,
        UE_SAMEVOL,
        UE_INDEX = 0x19,
        UE_OUTPUT = 0x1c,
        UE_OPEN,
        UE_BADCRC = 0x27,
        UE_ABORT,
        UE_ENCRYPT,
        UE_UNKNOWN,
        UE_BADKEY = 0x2c,
        UE_BUSY,
        UE_NOVOL,
        UE_CMDERR,
        UE_CANCEL,
        UE_SKIP,
        UE_DISKFULL
    }
}
