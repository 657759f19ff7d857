/*
 * Formats a trace message pack and its attached exception through caller-supplied write delegates,
 * so console, file and custom writers share one output routine. NTraceWriteLine writes the pack's
 * text first, then, when an exception is attached, a second entry holding its details. Both
 * entries use the category delegate when the pack yields a category string.
 */
using Dorlevel.Framework.Utils.Extensions;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorlevel.Framework.Diagnostics.Tracing
{
    /// <summary>
    /// Just to archive use the same NTrace method for Console<>File<>Custom writers
    /// </summary>
    [ComVisible(false)]
    public static class NTraceUtils
    {
        #region Supporting delegates

        #region BaseWriteLine
        internal delegate void BaseWriteLine(string message);
        #endregion

        #region BaseWriteLineCtg
        internal delegate void BaseWriteLineCtg(string message, string category);
        #endregion

        #endregion

        /// <summary>
        /// Recurses to the innermost exception before appending, so the shared builder lists inner
        /// exceptions before the outer ones and the outermost call returns every level's details.
        /// </summary>
        private static string FetchDetailsAndReturnRealMsg(Exception ex, StringBuilder sb)
        {
            String rtn = string.Empty;

            if (ex.InnerException.Assigned())
                rtn = FetchDetailsAndReturnRealMsg(ex.InnerException, sb);

            // Puts an extra blank line between one exception's block and the block appended before
            // it.
            if (sb.Length > 0)
                sb.Append(Environment.NewLine);

            sb.AppendLine(Environment.NewLine + "Message: " + ex.Message);
            sb.AppendLine(Environment.NewLine + "Source: " + ex.Source);
            sb.AppendLine(Environment.NewLine + "TargetSite: " + ex.TargetSite);
            sb.AppendLine(Environment.NewLine + "StackTrace: " + ex.StackTrace);

            rtn = sb.ToString();
            return rtn.Assigned() ? rtn : ex.Message;
        }

        internal static void NTraceWriteLine<TMsgPack>(BaseWriteLineCtg writelineCtgDlg, BaseWriteLine writelineDlg, TMsgPack content) where TMsgPack : NTraceMsgPack
        {
            String ctgStr = content.GetCategoryString();

            if (ctgStr.Assigned())
                writelineCtgDlg(content.ToString(), ctgStr);
            else
                writelineDlg(content.ToString());

            // Exception details go out as a separate entry under the same category as the message.
            if (content.Ex.Assigned())
            {
                if (ctgStr.Assigned())
                    writelineCtgDlg(GetBaseExceptionMessage(content.Ex), ctgStr);
                else
                    writelineDlg(GetBaseExceptionMessage(content.Ex));
            }
        }

        /// <summary>
        /// Returns Exception message with inner exceptions in detail
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string GetBaseExceptionMessage(Exception e)
        {
            return FetchDetailsAndReturnRealMsg(e, new StringBuilder());
        }
    }
}
