/*
 * Carries one task to be created and assigned: subject and body with an HTML flag, start and due
 * dates, priority, optional reminder settings and the people it is assigned to.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

#endregion

namespace Dorlevel.Framework.Mail.Common
{
    [Serializable]
    [ComVisible(false)]
    public class TaskInfo
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public bool IsHtml { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime DueDate { get; set; }

        public TaskPriority Priority { get; set; }

        public bool IsReminderSet { get; set; }

        public DateTime RemindeDueBy { get; set; }

        public int RemindeMinutesBeforeStart { get; set; }

        public List<string> AssignTo { get; set; }

        public TaskInfo()
        {
            // AssignTo starts as an empty list, so assignees can be added directly.
            AssignTo = new List<string>();
        }
    }
}
