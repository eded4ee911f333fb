/*
 * Wraps a payload as ASCII bytes, records every constructed instance in a shared static list, then
 * announces it through a static event. Data decodes the bytes back to text.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace TORDABEX.Core
{
    public class Transmission
    {
        public int Port;
        public string IP;
        public byte[] Bytes;
        public static event EventHandler NewTransmission;
        public DateTime RequestDate;
        public DateTime ReceptionDate;
        public Transmission(String data = "")
        {
            if (data != "") { this.Bytes = Encoding.ASCII.GetBytes(data); }
            // The instance is added to Cached before the event fires, so handlers already find it
            // in the list.
            Cached.Add(this);
            if (NewTransmission != null) NewTransmission(this, new EventArgs());
        }

        public string Data
        {
            get
            {
                if (Bytes == null) { return ""; }
                return Encoding.ASCII.GetString(Bytes);
            }
        }
        public static List<Transmission> Cached = new List<Transmission>();
    }
}
