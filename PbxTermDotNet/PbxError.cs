/*
 * Immutable record of one native error entry, rendered by ToString as file:line:code:message.
 * PbxTermHighlevelC builds these from the native error stack so they can be logged one per line.
 */
using System;

namespace PbxTermDotNet
{
    public class PbxError
    {
        public readonly String File;
        public readonly UInt32 LineNumber;
        public readonly PbxErrorCode ErrorCode;
        public readonly String Message;

        public PbxError(String file, UInt32 lineNumber, PbxErrorCode errorCode, String message)
        {
            this.File = file;
            this.LineNumber = lineNumber;
            this.ErrorCode = errorCode;
            this.Message = message;
        }

        public override string ToString()
        {
            return String.Format("{0}:{1}:{2}:{3}", File, LineNumber, ErrorCode, Message);
        }
    }
}
