/*
 * Filters log messages by sender: allow-listed senders print with time and name, while any other
 * sender gets one denial notice and is silent afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Log {

   static List<SENDER>senders;
   static List<SENDER> refusedSenders;

   static Log() {
      senders = new List<SENDER> { SENDER.GARRIVO, SENDER.RALTATO };
      refusedSenders = new List<SENDER>();
   }

   public static void Message(SENDER sender, object msg) {

      if (senders.Contains(sender))
         Debug.Log(string.Format("[{1}@{0:T}] {2}", System.DateTime.Now, sender, msg.ToString()));
      else if (!refusedSenders.Contains(sender)) {
         refusedSenders.Add(sender);
         Debug.Log(sender + " has been denied once. Make sure to add him in Log.cs on line 21");
      }
   }
}
