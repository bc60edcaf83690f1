/*
 * A message with an id and an ordered list of name and value pairs. AddKeyVal appends to keys,
 * keeping duplicates and insertion order.
 */
using System.Collections.Generic;

namespace IxdaLin.Data
{
    public class NotifyMsg
    {
        public class NotifyKeyMap
        {
            public NotifyKeyMap(string name, string val)
            {
                this.name = name;
                this.val = val;
            }
            public string name { get; set; }      
            public string val { get; set; }       
        }
        public int msgid { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// Initialised at construction, so AddKeyVal works without any setup.
        /// </summary>
        public List<NotifyKeyMap> keys = new List<NotifyKeyMap>();

        public void AddKeyVal(string name, string val)
        {
            keys.Add(new NotifyKeyMap(name, val));
        }

    }
}
