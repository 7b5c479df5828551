// Host stand-in for Exchange (see README, "Replacements and stand-ins"): folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ExchangeStandIn
{
    /// <summary>
    /// A folder: a directory holding folder.xml. Subfolders are subdirectories, items the other
    /// *.xml files. Nothing is cached: each listing reads the directory again.
    /// </summary>
    public sealed class Folder : IPropertyHolder
    {
        internal const string FileName = "folder.xml";

        private Folder()
        {
        }

        public MessageStore Store { get; private set; }
        /// <summary>Null for the store's root.</summary>
        public Folder Parent { get; private set; }
        public string Dir { get; private set; }
        public byte[] EntryId { get; private set; }
        public byte[] SourceKey { get; private set; }
        public string Name { get; set; }
        public string ContainerClass { get; set; }
        public string Role { get; set; }
        public PropertyBag Properties { get; private set; }

        public string EntryIdHex
        {
            get { return PropertyValues.ToHex(EntryId); }
        }

        internal static Folder Load(MessageStore store, Folder parent, string dir)
        {
            string file = Path.Combine(dir, FileName);
            XDocument document = XDocument.Load(file);
            XElement element = document.Root;
            bool changed = false;
            Folder folder = new Folder
            {
                Store = store,
                Parent = parent,
                Dir = dir,
                EntryId = ExchangeStandIn.Store.IdAttribute(element, "entryId", ExchangeStandIn.Store.NewEntryId, ref changed),
                SourceKey = ExchangeStandIn.Store.IdAttribute(element, "sourceKey", ExchangeStandIn.Store.NewSourceKey, ref changed),
                Name = (string)element.Attribute("name") ?? Path.GetFileName(dir),
                ContainerClass = (string)element.Attribute("class"),
                Role = (string)element.Attribute("default"),
                Properties = PropertyBag.Read(element),
            };
            if (changed)
                Files.Write(file, document);
            return folder;
        }

        internal static Folder Create(MessageStore store, Folder parent, string dir, string name, string containerClass, string role)
        {
            System.IO.Directory.CreateDirectory(dir);
            Folder folder = new Folder
            {
                Store = store,
                Parent = parent,
                Dir = dir,
                EntryId = ExchangeStandIn.Store.NewEntryId(),
                SourceKey = ExchangeStandIn.Store.NewSourceKey(),
                Name = name,
                ContainerClass = containerClass,
                Role = role,
                Properties = new PropertyBag(),
            };
            folder.Save();
            return folder;
        }

        public void Save()
        {
            XElement element = new XElement("folder",
                new XAttribute("entryId", EntryIdHex),
                new XAttribute("sourceKey", PropertyValues.ToHex(SourceKey)),
                new XAttribute("name", Name ?? ""));
            if (ContainerClass != null)
                element.SetAttributeValue("class", ContainerClass);
            if (Role != null)
                element.SetAttributeValue("default", Role);
            Properties.Write(element);
            Files.Write(Path.Combine(Dir, FileName), new XDocument(element));
        }

        /// <summary>The subfolders, ordered by directory name.</summary>
        public List<Folder> GetFolders()
        {
            return System.IO.Directory.GetDirectories(Dir)
                .Where(d => File.Exists(Path.Combine(d, FileName)))
                .OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => Load(Store, this, d))
                .ToList();
        }

        /// <summary>The subfolder of this name (ignoring case), or null.</summary>
        public Folder GetFolder(string name)
        {
            return GetFolders().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A new subfolder; a sibling of the same name fails with MAPI_E_COLLISION.</summary>
        public Folder CreateFolder(string name, string containerClass, string role = null)
        {
            if (GetFolder(name) != null)
                throw MapiErrors.Collision(name);
            string baseDir = Path.Combine(Dir, SafeFileName(name));
            string dir = baseDir;
            for (int i = 2; File.Exists(Path.Combine(dir, FileName)); i++)
                dir = baseDir + "_" + i;
            return Create(Store, this, dir, name, containerClass, role);
        }

        /// <summary>The items, in order of creation time, then entry ID.</summary>
        public List<Item> GetItems()
        {
            return System.IO.Directory.GetFiles(Dir, "*.xml")
                .Where(f => !string.Equals(Path.GetFileName(f), FileName, StringComparison.OrdinalIgnoreCase))
                .Select(f => Item.Load(this, f))
                .OrderBy(i => i.Created)
                .ThenBy(i => i.EntryIdHex, StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>A new item of this folder, not saved yet; its entry ID is already set.</summary>
        public Item CreateItem(string messageClass)
        {
            return new Item(this, messageClass);
        }

        public object GetProperty(PropertyKey key, ushort type)
        {
            switch (key.Id)
            {
                case 0x0FFF:
                case 0x6670: return EntryId;
                case 0x65E0: return SourceKey;
                case 0x3001: return Name;
                case 0x3613: return ContainerClass;
                case 0x3602: return GetItems().Count;
                case 0x360A: return GetFolders().Count > 0;
                default: return Properties.GetProperty(key, type);
            }
        }

        public void SetProperty(PropertyKey key, ushort type, object value)
        {
            switch (key.Id)
            {
                // Unlike an Exchange folder, where set properties take effect at once, a change
                // here stays in this object until Save; GetFolders reads the files again and will
                // not see it.
                case 0x3001: Name = (string)value; break;
                case 0x3613: ContainerClass = (string)value; break;
                default: Properties.SetProperty(key, type, value); break;
            }
        }

        internal static string SafeFileName(string name)
        {
            char[] chars = (name ?? "").ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                if (chars[i] < ' ' || "\\/:*?\"<>|".IndexOf(chars[i]) >= 0)
                    chars[i] = '_';
            return new string(chars);
        }
    }
}
