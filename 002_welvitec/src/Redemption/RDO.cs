/*
 * Collects named constants for MAPI-style property access: numeric property type codes, property
 * set GUIDs in braced string form, DASL schema prefixes and property names. The class holds no
 * state or behaviour; other code combines these pieces, such as a type code with a property id, or
 * a DASL prefix with a hex tag.
 */
using System;
using System.Linq;


namespace Redemption

{
    public class RDO
    {
        /// <summary>
        /// MAPI property type codes; a property tag keeps the id in its high 16 bits and one of
        /// these codes in its low 16 bits.
        /// </summary>
        public const Int32 PT_STRING8 = (0x001E);
        public const Int32 PT_SYSTIME = (0x0040);
        public const Int32 PT_LONG = (3);
        public const Int32 PT_I2 = (2);
        public const Int32 PT_DOUBLE = (5);
        public const Int32 PT_BOOLEAN = (11);
        public const Int32 PT_BINARY = (0x0102);
        public const Int32 PT_CURRENCY = (6);
        public const Int32 PT_FLOAT = (4);
        /// <summary>
        /// PT_MV_FLAG is 0x1000 and is ORed onto a base type to mark a multi-valued property, so
        /// PT_STRING8 | PT_MV_FLAG gives 0x101E.
        /// </summary>
        public const Int32 PT_MV_FLAG = 4096;
        public const String PS_PUBLIC_STRINGS = "{00020329-0000-0000-C000-000000000046}"; ///< public strings PropertySet
        public const String PS_APPT = "{00062002-0000-0000-C000-000000000046}";///< appointments PropertySet
        public const String PS_TASK = "{00062003-0000-0000-C000-000000000046}";///< tasks PropertySet
        public const String PS_CONTACT = "{00062004-0000-0000-C000-000000000046}";///< contacts PropertySet
        public const String PS_OL_GENERAL = "{00062008-0000-0000-C000-000000000046}"; ///< Task Request Properties (from Outlook)
        public const String PS_STICKY_NOTE = "{0006200E-0000-0000-C000-000000000046}"; ///< Notes PropertySet
        public const String PS_JOURNAL = "{0006200A-0000-0000-C000-000000000046}"; ///< Journal PropertySet
        public const String PS_GLOBAL_OBJECT_ID = "{6ED8DA90-450B-101B-98DA-00AA003F1305}";

        //Select DASL predefined properties

        public const String DASL_PUBLIC_STRINGS = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/"; ///< public strings PropertySet        
        /// <summary>
        /// Unlike DASL_PUBLIC_STRINGS, which uses the string path for properties named by text,
        /// these use the id path, where a numeric hex tag follows the trailing slash.
        /// </summary>
        public const String DASL_TASKS = "http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/";///< tasks PropertySet    
        public const String DASL_APPTS = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/";///< appointments PropertySet    

        /// Task Properties

        public const String PR_DASL_PERCENT_COMPLETE = "81020005";
        /// <summary>
        /// Each is an eight-hex-digit tag with the id first and the type last: 81010003 is id
        /// 0x8101 with type 0x0003 = PT_LONG, and 811C000B is type 0x000B = PT_BOOLEAN; none
        /// carries a schema prefix.
        /// </summary>
        public const String PR_DASL_STATUS = "81010003";
        public const String PR_DASL_COMPLETE = "811C000B";


        //Calendar  Properties

        public const String PR_DASL_LOCATION = "urn:schemas:calendar:location";
        public const String PR_DASL_START = "urn:schemas:calendar:dtstart";
        public const String PR_DASL_END = "urn:schemas:calendar:dtend";

        //Common Properties
        public const String PR_DASL_COMMON_START = "http://schemas.microsoft.com/mapi/id/" + RDO.PS_OL_GENERAL + "/85160040";
        /// <summary>
        /// Both common tags are built from PS_OL_GENERAL at compile time, and their trailing 0040
        /// is PT_SYSTIME.
        /// </summary>
        public const String PR_DASL_COMMON_END = "http://schemas.microsoft.com/mapi/id/" + RDO.PS_OL_GENERAL + "/85170040";
        public const String PR_DASL_REMINDER_TIME = "urn:schemas:calendar:remindernexttime";
        public const String PR_DASL_FLAG_DUE_BY = "urn:schemas:httpmail:reply-by";
        /// <summary>
        /// These are also bare tags: 8229000B ends in the PT_BOOLEAN code and 82180003 in PT_LONG.
        /// </summary>
        public const String PR_DASL_INVITE_SENT = "8229000B";
        public const String PR_DASL_RESPONSE_STATUS = "82180003";
        
        public RDO()
        {
        }
    }
}
