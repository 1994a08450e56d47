/*
 * Summary of one message: ID, date, sender, subject and whether it has been read.
 */
using System;

namespace Lanvelio.Models
{
    public class Message
    {
        public int ID { get; set; }
        public DateTime MessageDate { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
        public bool Read { get; set; }

    }
}
