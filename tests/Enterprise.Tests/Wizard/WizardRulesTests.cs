/*
 * Checks rules of the public folder migration wizard against fixed inputs. The rules covered are
 * how a contact item reads Email1 and its categories, which icon
 * `ExchangeFolderDataContract.GetIconName` picks for a folder, what the `WizardForm` resources
 * hold, and whether the embedded Entity Framework model (CSDL, SSDL and MSL) agrees with the
 * entity classes of the wizard assembly. The tests share no state except the `IconKeys` array,
 * which sets the number of images the form must carry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using welvitec.ECOPlatform.Core.Communication.Contracts.Common;
using welvitec.PublicFolderMigrationWizard;
using Xunit;

namespace Enterprise.Tests.Wizard
{
    /// <summary>
    /// The rules the wizard's jobs rest on that need neither its settings nor a server.
    /// </summary>
    public class WizardRulesTests
    {
        /// <summary>
        /// Every name `GetIconName` can return appears here once, so the length of this array, 14,
        /// is the image count the form's image list must have.
        /// </summary>
        private static readonly string[] IconKeys =
        {
            "folder_calendar_icon.png", "folder_conflicts_icon.png", "folder_contact_icon16b.png", "folder_failures_icon.png",
            "folder_icon.png", "folder_inbox_icon.png", "folder_journal_icon.png", "folder_junk_icon.png",
            "folder_notes_icon.png", "folder_outbox_icon.png", "folder_recycle_icon.png", "folder_rss_icon.png",
            "folder_sent_icon.png", "folder_tasks_icon.png"
        };

        /// <summary>
        /// With no properties the item gets an empty list, which the last assertion of the next
        /// test relies on.
        /// </summary>
        private static ExchangeContactItem Contact(params ExchangeContactItem.Property[] properties)
        {
            return new ExchangeContactItem(properties.ToList());
        }

        [Fact]
        public void ContactItemsTakeEmail1ByNameAndSplitTheirCategories()
        {
            // Two properties are named email1, and the test expects the value of the first one.
            Assert.Equal("a@x.test", Contact(new ExchangeContactItem.Property("8083", "a@x.test", "email1"), new ExchangeContactItem.Property("x", "b@x.test", "email1")).Email1);
            // The id 8083 matches, but the name differs only in case and gives null, so the name
            // is what selects Email1 and it is compared case-sensitively.
            Assert.Null(Contact(new ExchangeContactItem.Property("8083", "a@x.test", "Email1")).Email1);

            // A comma followed by a space splits the value and the space is dropped.
            Assert.Equal(new[] { "Friends", "Work" }, Contact(new ExchangeContactItem.Property("Keywords", "Friends, Work", "Keywords")).Category);
            // When the value holds a newline it splits only there, so "Work,Home" stays one
            // category.
            Assert.Equal(new[] { "Friends", "Work,Home" }, Contact(new ExchangeContactItem.Property("Keywords", "Friends\nWork,Home", "Keywords")).Category);
            // No Keywords property gives null, not an empty array.
            Assert.Null(Contact().Category);
        }

        [Fact]
        public void FoldersGetTheIconOfTheirItemTypeOrSpecialName()
        {
            // Each case is the folder name, the default item type and the expected icon; a Contact
            // folder named Inbox gets the contact icon because the item type is checked before the
            // name.
            var cases = new[]
            {
                new[] { "Calendar", "Appointment", "folder_calendar_icon.png" },
                new[] { "Inbox", "Contact", "folder_contact_icon16b.png" },
                new[] { "Tasks", "Task", "folder_tasks_icon.png" },
                new[] { "Inbox", "Mail", "folder_inbox_icon.png" },
                new[] { "Deleted Items", "Mail", "folder_recycle_icon.png" },
                new[] { "Server Failures", "Mail", "folder_failures_icon.png" },
                new[] { "Reports", "Post", "folder_icon.png" }
            };
            foreach (string[] c in cases)
                Assert.Equal(c[2], ExchangeFolderDataContract.GetIconName(c[0], c[1]));
        }

        [Fact]
        public void TheFormResourcesHoldFourteenImagesAndTheIcon()
        {
            // Reads the keys the form designer writes: the image list stream and the form's own
            // icon.
            var resources = new ComponentResourceManager(typeof(WizardForm));
            using (var images = new ImageList { ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream") })
            using (var icon = (Icon)resources.GetObject("$this.Icon"))
            {
                Assert.Equal(IconKeys.Length, images.Images.Count);
                Assert.Equal(new Size(16, 16), images.ImageSize);
                Assert.Equal(new Size(32, 32), icon.Size);
            }
        }

        /// <summary>
        /// EF4's metadata can only be read as XML under Mono: each entity property of the classes
        /// has its CSDL property and MSL column, keys of the four tables with IDENTITY are
        /// store-generated, and the three foreign keys that copy new ids into dependent rows exist.
        /// </summary>
        [Fact]
        public void TheEmbeddedModelMapsEveryEntityPropertyAndTheForeignKeys()
        {
            Assembly wizard = typeof(ExternalUsersDataContext).Assembly;
            Func<string, XElement> model = name =>
            {
                using (Stream stream = wizard.GetManifestResourceStream("ExternalUsersModel." + name))
                    return XElement.Load(stream);
            };
            XElement csdl = model("csdl"), ssdl = model("ssdl"), msl = model("msl");
            // Matches on local names, so elements are found whatever XML namespace each model file
            // declares.
            Func<XElement, string, IEnumerable<XElement>> all = (root, name) => root.Descendants().Where(e => e.Name.LocalName == name);

            // `Single` fails the test when an entity class has no matching CSDL type or MSL
            // mapping, or has more than one.
            foreach (Type entity in wizard.GetTypes().Where(t => t.IsDefined(typeof(EdmEntityTypeAttribute), false)))
            {
                XElement type = all(csdl, "EntityType").Single(e => (string)e.Attribute("Name") == entity.Name);
                XElement mapping = all(msl, "EntityTypeMapping").Single(e => (string)e.Attribute("TypeName") == "ExternalUsersModel." + entity.Name);
                // The first descendant of the mapping must carry `StoreEntitySet`, and the SSDL
                // entity type must have that same name.
                XElement table = all(ssdl, "EntityType").Single(e => (string)e.Attribute("Name") == (string)mapping.Descendants().First().Attribute("StoreEntitySet"));
                foreach (PropertyInfo property in entity.GetProperties().Where(p => p.IsDefined(typeof(EdmScalarPropertyAttribute), false)))
                {
                    XElement csdlProperty = all(type, "Property").Single(p => (string)p.Attribute("Name") == property.Name);
                    // The explicit bool conversion throws when the Nullable attribute is missing,
                    // so every CSDL property must state it.
                    Assert.Equal(property.GetCustomAttribute<EdmScalarPropertyAttribute>().IsNullable, (bool)csdlProperty.Attribute("Nullable"));
                    string column = (string)all(mapping, "ScalarProperty").Single(p => (string)p.Attribute("Name") == property.Name).Attribute("ColumnName");
                    // The MSL column must exist exactly once among the SSDL properties of the
                    // table.
                    Assert.Single(all(table, "Property"), p => (string)p.Attribute("Name") == column);
                }
                // A missing `StoreGeneratedPattern` converts to null; only tConfig's id may lack
                // it, and every other table's id must be Identity.
                string identity = (string)all(table, "Property").Single(p => (string)p.Attribute("Name") == "id").Attribute("StoreGeneratedPattern");
                Assert.Equal(entity.Name == "tConfig" ? null : "Identity", identity);
            }
            // Each constraint is written as principal role.key>dependent role.key, so
            // tGroups.id>tContactsInGroups.groupId, and the sequence must match in count and in
            // file order.
            Assert.Equal(new[] { "tGroups.id>tContactsInGroups.groupId", "tContacts.id>tContactsInGroups.contactId", "tContacts.id>tFieldValues.contactId" },
                         all(csdl, "ReferentialConstraint").Select(r => string.Join(">", r.Elements().Select(end =>
                             (string)end.Attribute("Role") + "." + (string)end.Elements().Single().Attribute("Name")))));
        }
    }
}
