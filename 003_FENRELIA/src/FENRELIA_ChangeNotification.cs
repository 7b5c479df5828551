/*
 * Holds one change notification as a plain mutable record: an integer type code, a string ID and a
 * Hashtable of parameters, each read and written through a property with no checks.
 */
using System;
using System.Collections;

namespace FENRELIA
{
    //----------------------------------------------------
    // Types of operations that may result in a notification
    public class FENRELIA_ChangeNotification
    {
        //------------------------
        // Data changes
        public const int FENRELIA_CHANGE_NOTIFICATION_ROW_ADDED = 502;
        /// <summary>
        /// These codes run from 502 to 505, but notificationType is a plain Int32, so nothing
        /// limits it to them.
        /// </summary>
        public const int FENRELIA_CHANGE_NOTIFICATION_ROW_DELETED = 503;
        public const int FENRELIA_CHANGE_NOTIFICATION_ROW_CHANGED = 504;
        public const int FENRELIA_CHANGE_NOTIFICATION_TABLE_FILL = 505;

        //--------------------
        // Data
        private Int32 _notificationType;
        private String _ID;
        /// <summary>
        /// Both _ID and _data stay null until set; the data setter keeps the caller's Hashtable
        /// reference, so the caller's later edits show through.
        /// </summary>
        private Hashtable _data;

        //--------------------
        // Notification type
        public Int32 notificationType
        {
            get { return _notificationType; }
            set { _notificationType = value; }
        }

        //-------------------------------
        // ID
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        //---------------------------------------
        // Parameters
        public Hashtable data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
