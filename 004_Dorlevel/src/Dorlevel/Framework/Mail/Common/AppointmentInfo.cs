/*
 * Carries one calendar appointment for ExchangeClient.SendAppointment: its times, subject, body
 * format, location, attendee lists, and whether the organizer keeps a copy.
 */
using System;
using System.Collections.Generic;

namespace Dorlevel.Framework.Mail.Common
{
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AppointmentInfo
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string Location { get; set; }

        public bool IsHtml { get; set; }

        public List<string> RequiredAttendees { get; set; }

        public List<string> OptionalAttendees { get; set; }

        public bool SaveCopy { get; set; }

        public AppointmentInfo()
        {
            // Both lists start empty, so callers can add attendees at once without a null check.
            RequiredAttendees = new List<string>();
            OptionalAttendees = new List<string>();
        }
    }
}
