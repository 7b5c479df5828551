// Replacement of the Redemption COM library (see README, "Replacements and stand-ins"): property access.
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ExchangeStandIn;

namespace Redemption
{
    /// <summary>
    /// Property access shared by sessions' objects: the default indexer takes an int tag or a DASL
    /// name (…/mapi/proptag/0xTTTTTTTT, …/mapi/id/{guid}/IIIITTTT, …/mapi/string/{guid}/name).
    /// </summary>
    public abstract class MAPIPropObject : _MAPIProp
    {
        private static readonly Regex Dasl = new Regex(@"^https?://schemas\.microsoft\.com/mapi/(proptag/0x(?<tag>[0-9a-f]{8})|id/(?<set>\{[^}]+\})/(?<id>[0-9a-f]{4})(?<type>[0-9a-f]{4})|string/(?<set>\{[^}]+\})/(?<name>.+))$", RegexOptions.IgnoreCase);

        internal MAPIPropObject(RDOSessionClass session)
        {
            Session = session;
        }

        internal RDOSessionClass Session { get; private set; }

        internal abstract IPropertyHolder Holder { get; }

        public object this[object PropTag]
        {
            get
            {
                ushort type;
                PropertyKey key = Resolve(PropTag, out type);
                return Holder.GetProperty(key, type);
            }
            set
            {
                ushort type;
                PropertyKey key = Resolve(PropTag, out type);
                Holder.SetProperty(key, type, value);
            }
        }

        public object get_Fields(object PropTag)
        {
            return this[PropTag];
        }

        public void set_Fields(object PropTag, object Value)
        {
            this[PropTag] = Value;
        }

        /// <summary>
        /// Does nothing in this stub unless a subclass overrides it; in Redemption, Save commits
        /// the object's pending property changes through MAPI.
        /// </summary>
        public virtual void Save()
        {
        }

        public int GetIDsFromNames(string PropSetGuid, object IdOrName)
        {
            Guid set = new Guid(PropSetGuid);
            PropertyKey key = IdOrName is string ? PropertyKey.Named(set, (string)IdOrName) : PropertyKey.Named(set, Convert.ToInt32(IdOrName, CultureInfo.InvariantCulture));
            return NamedProperties.GetId(key) << 16;
        }

        internal static PropertyKey Resolve(object propTag, out ushort type)
        {
            string name = propTag as string;
            if (name == null)
            {
                int tag = unchecked((int)Convert.ToInt64(propTag, CultureInfo.InvariantCulture));
                type = (ushort)(tag & 0xFFFF);
                return PropertyKey.FromTag(tag);
            }
            Match match = Dasl.Match(name);
            if (!match.Success)
                throw MapiErrors.InvalidArgument("[" + name + "] is not a property tag");
            if (match.Groups["tag"].Success)
                return Resolve(int.Parse(match.Groups["tag"].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture), out type);
            Guid set = new Guid(match.Groups["set"].Value);
            if (match.Groups["name"].Success)
            {
                type = PropertyValues.PT_UNSPECIFIED;
                return PropertyKey.Named(set, match.Groups["name"].Value);
            }
            type = ushort.Parse(match.Groups["type"].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return PropertyKey.Named(set, int.Parse(match.Groups["id"].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        internal string Text(int tag)
        {
            return Holder.GetProperty(tag) as string;
        }

        internal void Text(int tag, string value)
        {
            Holder.SetProperty(tag, value);
        }

        /// <summary>A typed member kept under its own name.</summary>
        internal string Member([CallerMemberName] string member = null)
        {
            return Holder.GetProperty(PropertyKey.ForMember(member), PropertyValues.PT_UNICODE) as string;
        }

        internal void SetMember(string value, [CallerMemberName] string member = null)
        {
            Holder.SetProperty(PropertyKey.ForMember(member), PropertyValues.PT_UNICODE, value);
        }

        /// <summary>A date member; unset reads as 4501-01-01, the "no date" value.</summary>
        internal DateTime Time([CallerMemberName] string member = null)
        {
            return (Holder.GetProperty(PropertyKey.ForMember(member), PropertyValues.PT_SYSTIME) as DateTime?) ?? NoDate;
        }

        internal void Time(DateTime value, [CallerMemberName] string member = null)
        {
            Holder.SetProperty(PropertyKey.ForMember(member), PropertyValues.PT_SYSTIME, value == NoDate ? (object)null : value);
        }

        internal static readonly DateTime NoDate = new DateTime(4501, 1, 1);
    }
}
