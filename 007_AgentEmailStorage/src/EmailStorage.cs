/*
 * Stores named XML documents as string properties on one configuration message in an Exchange
 * mailbox, reached through a Redemption RDO session. GetInstance makes the single instance; its
 * constructor reads alias and server from the registry, logs on, and finds or creates the
 * AGENT_INFO_FOLDER folder under the default store's root. LoadXml, SaveXml and DeleteXml each get
 * the message from GetAlrorixMessage, which finds it with a MAPI table filter, hard-deletes
 * duplicates keeping the oldest, creates it when none is found, and caches its entry ID. Each key
 * maps to the named property "ProviderAlrorix.<key>", whose tag GetPropTag builds.
 * FindGuidForMCL_ID and addTBL keep an index document under the key "all" that maps MCL_ID values
 * to guid keys.
 */
using System;
using Microsoft.Win32;
using Redemption;
using System.Xml;

namespace AgentEmailStorage
{
    public class EmailStorage
    {
        /// <summary>
        /// MAPI property types. They fill the low 16 bits of a property tag, so GetPropTag ORs one
        /// onto a named-property ID and GetRowVal masks them back out to choose a conversion.
        /// </summary>
        public enum RDOPropType
        {
            PT_STRING8 = 0x1E,
            PT_SYSTIME = 0x40,
            PT_LONG = 3,
            PT_I2 = 2,
            PT_DOUBLE = 5,
            PT_BOOLEAN = 0xB,
            PT_BINARY = 0x0102,
            PT_CURRENCY = 6,
            PT_FLOAT = 4,
            PT_MV_FLAG = 0x1000
        }
        // Taken from IAHelper\include\PropDef.h
        private const int PR_AUTHORIZATION_CODE     = 0x00003410;
        /// <summary>
        /// The low word 0x0102 is PT_BINARY, so GetRowVal turns this column into a hex string,
        /// which becomes the entry ID text.
        /// </summary>
        private const int PR_LONGTERM_ENTRYID_FROM_TABLE = 0x66700102;
        private const int PR_SUBJECT                = 0x0037001e;
        private const int PR_MESSAGE_CLASS          = 0x001a001e;

        /// <summary>
        /// The MAPI PS_PUBLIC_STRINGS GUID. It is the property set GetPropTag uses when the caller
        /// passes an empty set.
        /// </summary>
        private const string RDOPropSet_PUBLIC_STRINGS = "{00020329-0000-0000-C000-000000000046}";
        private const string IA_PROPSET     = "{B20182C7-7A66-D04E-8774-99FD4EC3BC65}";

        // For Redemption: must match HKEY_LOCAL_MACHINE\SOFTWARE\Redemption\DLLSettings\IAHelper.RDOSession\AuthKey=
        private const string AUTH_KEY = "YOUR_AUTH_KEY";
        // For MAPI.Session's OpenMsgStore to give write access
        private const int MAPI_BEST_ACCESS = 0x10;
        
        /// <summary>
        /// Set on the first GetInstance call and reused afterwards.
        /// </summary>
        private static EmailStorage                 Instance = null;
        private string g_strServerName              = "";
        private string g_strAlias                   = "";
        private string g_strProfile                 = "";
        /// <summary>
        /// Entry ID of the configuration message. Null until GetAlrorixMessage first finds or
        /// creates it; after that, every call reopens the message by this ID instead of searching
        /// the folder.
        /// </summary>
        private string g_strAlrorixMsgID         = null;   
        /// <summary>
        /// Filled lazily by GetMessage the first time a lookup without a store ID fails.
        /// </summary>
        private string g_strPublicStoreID           = "";
        private RDOSession  g_objRDO                = null;
        /// <summary>
        /// Set by GetAgentFolders. It stays null if the default store has no root folder or the
        /// folder cannot be created.
        /// </summary>
        private RDOFolder   g_folAgentInfo          = null;

        private const string AGENT_INFO_FOLDER        = "welvitecAgentInfo";
        private const string USER_INFO_FOLDER         = "welvitecUserInfo";
        private const string ALRORIX_MSG_CLASS     = "welvitec.Provider.Alrorix";
        private const string ALRORIX_SUBJECT       = "Alrorix provider Configuration";

        /// <summary>
        /// Order matters: the registry values must be read before DoLogon uses them, and the
        /// session must be logged on before GetAgentFolders opens the default store.
        /// </summary>
        private EmailStorage()
        {
            try
            {
                // Both values come from HKLM\Software\welvitec\welvitecAgent. If either is missing
                // the error is only logged, and logon then runs with empty alias or server values.
                g_strAlias =        Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("welvitec").OpenSubKey("welvitecAgent").GetValue("ExAlias").ToString();
                g_strServerName =   Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("welvitec").OpenSubKey("welvitecAgent").GetValue("ExServer").ToString();
            }
            catch (Exception)
            {
                LogTrace("Cannot find iAgent registry");
            }

            // The result is ignored, so construction goes on to the folder lookup even after a
            // failed logon.
            DoLogon();
            if (!GetAgentFolders())
            {
                return;
            }
        }

        /// <summary>
        /// Creates the instance on the first call, which pays for the logon and folder lookup.
        /// Later calls return the same object, even if that setup failed.
        /// </summary>
        public static EmailStorage GetInstance()
        {
            if (Instance != null) return Instance;

            Instance = new EmailStorage();
            return Instance;
        }

        /// <summary>
        /// Creates the RDO session only once and reuses it on later calls. Returns true only when
        /// the session reports LoggedOn after the logon attempt.
        /// </summary>
        private bool DoLogon()
        {
            object objCDO;

            // Logon CDO
            objCDO = null;
            if (!(objCDO == null))
            {
                LogTrace("DoLogon:instantiated CDO");
            }

            // Logon Redemption
            if (g_objRDO == null)
            {
                LogTrace("DoLogon:instantiating RDO");
                g_objRDO = RedemptionLoader.new_RDOSession();
            }

            if (g_objRDO != null)
            {
                // The key must be set before Logon or LogonExchangeMailbox is called on the
                // session.
                g_objRDO.AuthKey = AUTH_KEY;
            }

            // g_strProfile keeps its empty initial value in this class, so logon always goes
            // through LogonExchangeMailbox with the registry alias and server.
            if ("" != g_strProfile)
            {
                LogTrace("Logging on with profile " + g_strProfile);
                g_objRDO.Logon(g_strProfile, "", false, true, null, null);
            }
            else
            {
                LogTrace("Logging on with " + g_strAlias + " " + g_strServerName);
                g_objRDO.LogonExchangeMailbox(g_strAlias, g_strServerName);
            }

            objCDO = null;

            if (!g_objRDO.LoggedOn)
            {
                LogTrace("RDO.LoggedOn = False ");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the string property "ProviderAlrorix.&lt;keyName&gt;" from the config message.
        /// Returns null when the message is missing, the value is empty or not a string, or the XML
        /// does not parse.
        /// </summary>
        public XmlDocument LoadXml(string keyName)
        {
            GC.Collect();
            RDOMail message = GetAlrorixMessage();
            if (message == null)
            {
                LogTrace("failed to retrieve Alrorix message, unable to load XML");
                return null;
            }

            string PropName = "ProviderAlrorix." + keyName;
            // The tag comes from the property name, so the same key always maps to the same named
            // property on this message.
            object vtContent = message.get_Fields(GetPropTag(message, PropName, RDOPropType.PT_STRING8));
            // An empty string is treated like a missing value. This is how a key cleared by
            // DeleteXml reads back as null.
            if (vtContent is string && (string)vtContent != "")
            {
                XmlDocument xml_result = new XmlDocument();
                try
                {
                    xml_result.LoadXml((string)vtContent);
                }
                catch
                {
                    LogTrace("Error load XmlDocument from key: " + PropName);
                    return null;
                }
                return xml_result;

            }
            else
            {
                // A null value means the property was never set and is not logged. Any other
                // non-string value is logged with its runtime type.
                if (vtContent != null)
                    LogTrace(string.Format("Bad type result for key {0}: type is {1}", PropName, vtContent.GetType().FullName));
            }
            return null;
        }

        /// <summary>
        /// Writes doc.OuterXml into the key's property and saves the message; doc must not be null.
        /// Returns false only when the message cannot be obtained. A failed Save is logged and
        /// still returns true.
        /// </summary>
        public bool SaveXml(string keyName, XmlDocument doc)
        {
            string data = doc.OuterXml;

            RDOMail message = GetAlrorixMessage();
            if (message == null)
            {
                LogTrace("failed to retrieve Alrorix message, unable to save XML");
                return false;
            }

            string PropName = "ProviderAlrorix." + keyName;
            // The property is set on the in-memory message; nothing is stored until Save succeeds.
            message.set_Fields(GetPropTag(message, PropName, RDOPropType.PT_STRING8), data);

            try
            {
                message.Save();
            }
            catch (Exception ex)
            {
                LogTrace("Cannot save message: " + ex.ToString());
            }
            return true;
        }

        /// <summary>
        /// Clears the key by writing an empty string instead of removing the property, which
        /// LoadXml then reports as null.
        /// </summary>
        public bool DeleteXml(string keyName)
        {
            RDOMail message = GetAlrorixMessage();
            if (message == null)
            {
                LogTrace("failed to retrieve Alrorix message, unable to save XML");
                return false;
            }

            string PropName = "ProviderAlrorix." + keyName;
            message.set_Fields(GetPropTag(message, PropName, RDOPropType.PT_STRING8), "");

            try
            {
                message.Save();
            }
            catch (Exception ex)
            {
                LogTrace("Cannot save message: " + ex.ToString());
            }

            return true;
        }

        /// <summary>
        /// Scans the "all" index in document order. For each tbl whose mclid matches, it returns
        /// the guid only if that guid's own key document loads. Otherwise it keeps looking, so a
        /// later duplicate entry can still match.
        /// </summary>
        public string FindGuidForMCL_ID(string MCL_ID)
        {
            XmlDocument xml_mapping = LoadXml("all");
            if (xml_mapping == null)
            {
                LogTrace("All xml list is not found");
                return null;
            }
            // Assumes the layout addTBL writes: child 0 is the XML declaration and child 1 is the
            // tbls root. Each child needs both mclid and guid attributes.
            foreach (XmlNode mapping in xml_mapping.ChildNodes[1].ChildNodes)
            {
                LogTrace("Debug: search in " + mapping.Attributes["mclid"].InnerText);
                if (mapping.Attributes["mclid"].InnerText == MCL_ID)
                {
                    LogTrace("Debug: found " + mapping.Attributes["mclid"].InnerText);
                    string result = mapping.Attributes["guid"].InnerText;
                    // The guid is made into a key by replacing ':', '\' and '/' with '_'. For
                    // example, "a:b/c" becomes the key "a_b_c".
                    string PropName = result.Replace(':', '_').Replace('\\', '_').Replace('/', '_');
                    XmlDocument xml = LoadXml(PropName);

                    LogTrace("Debug: doc " + (xml == null).ToString());
                    if (xml != null)
                    {
                        return result;
                    }
                }
            }

            LogTrace("Cannot find elem for MCLID=" + MCL_ID);
            return null;

        }

        /// <summary>
        /// Appends a tbl entry to the "all" index, building a new document with a declaration and a
        /// tbls root when none loads. Existing entries are not checked, so the same mclid can be
        /// added more than once. The result of SaveXml is not used; true is returned.
        /// </summary>
        public bool addTBL(string guid, string MCL_ID)
        {
            XmlDocument xml_mapping = LoadXml("all");
            XmlNode mapping = null;
            if (xml_mapping == null)
            {
                xml_mapping = new XmlDocument();
                XmlNode declnode = xml_mapping.CreateNode(XmlNodeType.XmlDeclaration, null, null);
                xml_mapping.AppendChild(declnode);
                mapping = xml_mapping.CreateNode(XmlNodeType.Element, "tbls", "");
                xml_mapping.AppendChild(mapping);
            }
            else
            {
                // Index 1 is the root element, because the declaration node comes first.
                mapping = xml_mapping.ChildNodes[1];
            }
            AddNewItem(guid, MCL_ID, xml_mapping, mapping);
            SaveXml("all", xml_mapping);
            return true;
        
        }

        /// <summary>
        /// Builds &lt;tbl guid="..." mclid="..."/&gt; in xml_mapping's owner document and appends
        /// it under mapping.
        /// </summary>
        private static void AddNewItem(string guid, string MCL_ID, XmlDocument xml_mapping, XmlNode mapping)
        {
            XmlNode node = xml_mapping.CreateNode(XmlNodeType.Element, "tbl", "");

            XmlAttribute fav_guid = xml_mapping.CreateAttribute("guid");
            fav_guid.InnerText = guid;
            node.Attributes.Append(fav_guid);

            XmlAttribute fav_mclid = xml_mapping.CreateAttribute("mclid");
            fav_mclid.InnerText = MCL_ID;
            node.Attributes.Append(fav_mclid);

            mapping.AppendChild(node);
        }

        private int GetPropTag(RDOMail msg, object PropName, RDOPropType PropType)
        {
            return GetPropTag(msg, PropName, PropType, "");
        }

        /// <summary>
        /// Resolves the name in PropSet to a property ID and ORs in the type. For example, if the
        /// lookup returns 0x80010000 for a PT_STRING8 property, the tag is 0x8001001E.
        /// </summary>
        private int GetPropTag(RDOMail msg, object PropName, RDOPropType PropType, string PropSet)
        {
            if (PropSet.Length == 0)
            {
                PropSet = RDOPropSet_PUBLIC_STRINGS;
            }

            return msg.GetIDsFromNames(PropSet, PropName) | (int)PropType;
        }

        private void LogTrace(string msg)
        {
            welvitec.Logging.Logger.WriteText(msg, welvitec.Logging.Logger.InfoImportance.Debug);
        }

        private RDOMail GetMessage(string EntryID)
        {
            return GetMessage(EntryID, "");
        }

        /// <summary>
        /// The first lookup uses StoreID, which is empty for every caller here. CompareEntryIDs
        /// rejects a message that was opened but carries a different ID. If that fails, the same ID
        /// is tried in the public folders store.
        /// </summary>
        private RDOMail GetMessage(string EntryID, string StoreID)
        {
            RDOMail result = g_objRDO.GetMessageFromID(EntryID, StoreID, MAPI_BEST_ACCESS);
            if ((result != null) && result.Store.CompareEntryIDs(result.EntryID, EntryID))
            {
                return result;
            }

            // The store ID is resolved only once and then reused on later calls.
            if (g_strPublicStoreID.Length == 0)
            {
                g_strPublicStoreID = GetPublicStoreID();
            }

            result = g_objRDO.GetMessageFromID(EntryID, g_strPublicStoreID, MAPI_BEST_ACCESS);
            if (result != null)
            {
                if (result.Store.CompareEntryIDs(result.EntryID, EntryID))
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Assumes the profile has an Exchange public folders store;
        /// FindExchangePublicFoldersStore's result is used without a null check.
        /// </summary>
        private string GetPublicStoreID()
        {
            return g_objRDO.Stores.FindExchangePublicFoldersStore().EntryID;
        }

        private bool GetAgentFolders()
        {
            // Finds welvitecAgentInfo under the default store's root, and creates it when it is
            // absent.
            g_folAgentInfo = null;

            RDOFolder rootFolder = g_objRDO.Stores.DefaultStore.RootFolder;
            if (rootFolder != null)
            {
                RDOFolders folders = rootFolder.Folders;
                // The code takes a null from Item as "folder absent" and then adds the folder.
                g_folAgentInfo = folders.Item(AGENT_INFO_FOLDER);
                if (g_folAgentInfo == null)
                {
                    LogTrace("GetAgentFolders creating AgentInfo folder");
                    g_folAgentInfo = folders.Add(AGENT_INFO_FOLDER, null);
                }
            }

            if (g_folAgentInfo != null)
            {
                return true;
            }

            LogTrace("GetAgentFolders failed - could not get or create AgentInfo folder");
            return false;
        }

        /// <summary>
        /// Returns the configuration message, creating it if needed, and caches its entry ID. A
        /// cached ID is returned through GetMessage without a search, and any null result is passed
        /// straight back.
        /// </summary>
        private RDOMail GetAlrorixMessage()
        {
            if (!String.IsNullOrEmpty(g_strAlrorixMsgID))
            {
                return GetMessage(g_strAlrorixMsgID);
            }

            // Filter the AgentInfo folder for the Alrorix message. If we get more
            // than one response then something has gone very wrong in the past - delete
            // all but the oldest message.

            RDOMail oldestMessage = null;
            string[] entryIds = GetFilteredMsgIDs(g_folAgentInfo, ALRORIX_MSG_CLASS, ALRORIX_SUBJECT);

            int msgIndex = -1;
            // msgIndex first holds the number of IDs. An empty array gives 0, which reaches the
            // last branch: its loop runs zero times and a new message is created. Only a single
            // empty ID leads to the full folder scan.
            msgIndex = entryIds.Length;
            if ((msgIndex == 1) && (entryIds[0].Length == 0))
            {
                msgIndex = -1;
            }

            if (msgIndex == -1)
            {
                RDOItems items = g_folAgentInfo.Items;
                if (items.Count > 0)
                {
                    LogTrace("GetAlrorixMessage nothing returned by filter; iterating through " + items.Count);

                    // Redemption item indexes start at 1. Count is read again on every pass, so
                    // items deleted during the scan change the loop bound.
                    for (msgIndex = 1; msgIndex <= g_folAgentInfo.Items.Count; msgIndex++)
                    {
                        RDOMail item = g_folAgentInfo.Items.get__Item(msgIndex);
                        if (item.MessageClass == ALRORIX_MSG_CLASS)
                        {
                            // Keeps the message with the earliest CreationTime and hard-deletes
                            // every other match. When times are equal, the later item is the one
                            // deleted.
                            if (oldestMessage == null)
                            {
                                oldestMessage = item;
                            }
                            else if (item.CreationTime < oldestMessage.CreationTime)
                            {
                                LogTrace("GetAlrorixMessage deleting extra Alrorix message created " + oldestMessage.CreationTime);
                                oldestMessage.Delete(redDeleteFlags.dfHardDelete);
                                oldestMessage = item;
                            }
                            else
                            {
                                LogTrace("GetAlrorixMessage deleting extra Alrorix message created " + item.CreationTime);
                                item.Delete(redDeleteFlags.dfHardDelete);
                            }
                        }
                    }
                }
                else
                {
                    LogTrace("GetAlrorixMessage no messages in AgentInfo folder");
                }
            }
            else if (msgIndex == 1)
            {
                LogTrace("GetAlrorixMessage filter returned Alrorix message ID");
                // GetMessage can return null here, which leads to a new message being created
                // below.
                oldestMessage = GetMessage(entryIds[0]);
            }
            else
            {
                // Also reached with zero IDs. Every message returned must open, because its
                // CreationTime is read without a null check.
                LogTrace("GetAlrorixMessage filter returned " + msgIndex + " ID(s) for Alrorix message");
                for (msgIndex = 0; msgIndex < entryIds.Length; msgIndex++)
                {
                    RDOMail msg = GetMessage(entryIds[msgIndex]);
                    if (oldestMessage == null)
                    {
                        oldestMessage = msg;
                    }
                    else if (msg.CreationTime < oldestMessage.CreationTime)
                    {
                        LogTrace("GetAlrorixMessage deleting extra Alrorix message created " + oldestMessage.CreationTime);
                        oldestMessage.Delete(redDeleteFlags.dfHardDelete);
                        oldestMessage = msg;
                    }
                    else
                    {
                        LogTrace("GetAlrorixMessage deleting extra Alrorix message created " + msg.CreationTime);
                        msg.Delete(redDeleteFlags.dfHardDelete);
                    }
                }
            }

            if (oldestMessage == null)
            {
                LogTrace("GetAlrorixMessage creating new Alrorix message");

                // The message must be saved before its EntryID is read and cached, so a new item
                // cannot be cached before it is stored.
                oldestMessage = g_folAgentInfo.Items.Add(ALRORIX_MSG_CLASS);
                oldestMessage.Subject = ALRORIX_SUBJECT;
                oldestMessage.MessageClass = ALRORIX_MSG_CLASS;
                oldestMessage.Save();
                g_strAlrorixMsgID = oldestMessage.EntryID;
            }
            else
            {
                LogTrace("GetAlrorixMessage found existing Alrorix message");
                g_strAlrorixMsgID = oldestMessage.EntryID;
            }

            return oldestMessage;
        }

        /// <summary>
        /// Returns the entry IDs of rows whose trimmed subject and class exactly match the given
        /// non-empty values. The result is an empty array when nothing matches. The filter is
        /// cleared before returning so the folder's table is left unfiltered.
        /// </summary>
        private string[] GetFilteredMsgIDs(RDOFolder Folder, string MessageClass, string Subject)
        {
            string[] newItems = new string[0];

            if (Folder == null)
            {
                return null;
            }

            // Null is returned when the folder is missing or both criteria are empty.
            // GetAlrorixMessage reads .Length on the result, so it relies on a non-null folder
            // and a non-empty class.
            if (Subject.Length == 0 && MessageClass.Length == 0)
            {
                return null;
            }

            MAPITable t                 = Folder.Items.MAPITable;
            TableFilter tableFilter     = t.Filter;

            // Get the columns from the table
            object [] aPropTag;
            // Column order sets the row layout read below: index 0 is the entry ID, 1 is the
            // subject and 2 is the class.
            aPropTag = new object[3] 
            { 
                PR_LONGTERM_ENTRYID_FROM_TABLE,
                PR_SUBJECT,     
                PR_MESSAGE_CLASS 
            };

            // Get the longterm entry id
            t.Columns = aPropTag;

            // When both criteria are given they are ANDed. Each one is a case-insensitive content
            // restriction on its own property.
            if (Subject.Length > 0 && MessageClass.Length > 0)
            {
                RestrictionAnd ra = tableFilter.SetKind(RestrictionKind.RES_AND) as RestrictionAnd;

                RestrictionContent r1 = ra.Add(RestrictionKind.RES_CONTENT) as RestrictionContent;
                r1.lpProp = Subject;
                r1.ulFuzzyLevel = ContentFuzzyLevel.FL_IGNORECASE;
                r1.ulPropTag = PR_SUBJECT;

                RestrictionContent r2 = ra.Add(RestrictionKind.RES_CONTENT) as RestrictionContent;
                r2.lpProp = MessageClass;
                r2.ulFuzzyLevel = ContentFuzzyLevel.FL_IGNORECASE;
                r2.ulPropTag = PR_MESSAGE_CLASS;
            }
            else if (MessageClass.Length > 0)
            {
                RestrictionContent r2 = tableFilter.SetKind(RestrictionKind.RES_CONTENT) as RestrictionContent;
                r2.lpProp = MessageClass;
                r2.ulFuzzyLevel = ContentFuzzyLevel.FL_IGNORECASE;
                r2.ulPropTag = PR_MESSAGE_CLASS;
            }
            else
            {
                RestrictionContent r1 = tableFilter.SetKind(RestrictionKind.RES_CONTENT) as RestrictionContent;
                r1.lpProp = Subject;
                r1.ulFuzzyLevel = ContentFuzzyLevel.FL_IGNORECASE;
                r1.ulPropTag = PR_SUBJECT;
            }

            if (tableFilter.FindFirst(true))
            {
                do
                {
                    // Get the new row
                    object row;
                    // GetRow is called after each FindFirst or FindNext, and a null row ends the
                    // scan early.
                    row = t.GetRow();
                    if (row == null)
                    {
                        break;
                    }

                    object[] ros = row as object[];
                    if (Subject.Length > 0)
                    {
                        if (Subject != (string)GetRowVal(ros[1], (int)aPropTag[1]))
                        {
                            // In a do-while, continue jumps to the FindNext condition, so a
                            // rejected row still moves the scan forward. This check is
                            // case-sensitive and trims the value, so it can reject rows that the
                            // case-insensitive filter let through.
                            continue;
                        }
                    }

                    if (MessageClass.Length > 0)
                    {
                        if (MessageClass != (string)GetRowVal(ros[2], (int)aPropTag[2]))
                        {
                            continue;
                        }
                    }

                    // The array grows by one per match and the old entries are copied in, so the
                    // IDs keep their table order.
                    int i = newItems.Length + 1;

                    string [] temp = new string[i];

                    int j;

                    for (j = 0; j < i - 1; ++j)
                    {
                        temp[j] = newItems[j];
                    }
                    newItems = temp;

                    newItems[i - 1] = GetRowVal(ros[0], (int)aPropTag[0]).ToString();
                }
                while (tableFilter.FindNext(true));
            }

            tableFilter.Clear();
            return newItems;
        }

        /// <summary>
        /// Converts a raw column value by the type in the tag's low 16 bits. For example,
        /// PR_SUBJECT &amp; 0xFFFF is 0x1E, so a string value comes back trimmed. A value of the
        /// wrong runtime type gives that type's default. Types not handled here, such as PT_DOUBLE,
        /// give null.
        /// </summary>
        private object GetRowVal(object varRow, int lngPropTag)
        {
            switch ((RDOPropType)(lngPropTag & 0xFFFF))
            {
                case RDOPropType.PT_I2:
                    if (varRow is System.Int16 || varRow is System.Int32)
                        return varRow;
                    return 0;
                case RDOPropType.PT_LONG:
                    if (varRow is System.Int32)
                        return varRow;
                    return 0;
                case RDOPropType.PT_BOOLEAN:
                    if (varRow is System.Boolean)
                        return varRow;
                    return false;
                case RDOPropType.PT_STRING8:
                    if (varRow is string)
                        return ((string)varRow).Trim();
                    return "";
                case RDOPropType.PT_SYSTIME:
                    if (varRow is DateTime)
                        return varRow;
                    return DateTime.MinValue;
                case RDOPropType.PT_BINARY:
                    // Binary columns arrive as object[], which ArrayToString turns into lowercase
                    // hex.
                    if (varRow is object[])
                        return ArrayToString(varRow);
                    return "";
            }
            return null;
        }

        /// <summary>
        /// Concatenates each element formatted with "x2". For example, the elements 1 and 255 give
        /// "01ff". Any non-array input gives an empty string.
        /// </summary>
        private string ArrayToString(object varArray)
        {

            string strRet = "";
            int j;

            if (varArray is object[])
            {
                object []ba =  varArray as object []; 
                string s;

                for (j = 0; j < ba.Length; j++)
                {
                    s = System.String.Format("{0:x2}", ba[j]);
                    // Pads a one-character result with a leading zero so that every element adds
                    // at least two hex digits.
                    if (s.Length == 1)
                    {
                        s = "0" + s;
                    }
                    strRet = strRet + s;
                }

                return strRet;
            }
            else
                return "";
        }
    }
}
