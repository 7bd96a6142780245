/*
 * Checks that a Contact survives a round trip through its XML form, with the state attribute
 * written only on request. Also checks that FromXml reports a missing attribute, and how
 * PhoneNumber joins its three parts.
 */
using System.Xml.Linq;
using Xunit;

namespace OOB.Tests
{
    public class ContactTests
    {
        static Contact Filled()
        {
            return new Contact()
            {
                Firstname = "Max", Lastname = "Muster", Company = "Contoso", JobTitle = "CFO",
                Email = "max@mail.example", PhoneNumberAreaCode = "030", PhoneNumberPart1 = "1234",
                PhoneNumberPart2 = "56", Notes = "note", CurrentState = Contact.State.Dirty
            };
        }

        [Fact]
        public void XmlKeepsTheFieldsAndTheStateOnlyWhenIncluded()
        {
            Contact withState = new Contact(Filled().ToXml());
            Assert.True(withState.IsEqual(Filled()));
            Assert.Equal(Contact.State.Dirty, withState.CurrentState);

            XElement withoutStateXml = Filled().ToXml(false);
            Assert.Null(withoutStateXml.Attribute("state"));
            Contact withoutState = new Contact(withoutStateXml);
            Assert.True(withoutState.IsEqual(Filled()));
            // Without a state attribute, the loaded contact ends up Saved.
            Assert.Equal(Contact.State.Saved, withoutState.CurrentState);
        }

        [Fact]
        public void FromXmlReturnsFalseAtAMissingAttribute()
        {
            XElement noId = Filled().ToXml();
            noId.Attribute("id").Remove();
            Assert.False(new Contact().FromXml(noId));

            XElement noNotes = Filled().ToXml();
            noNotes.Attribute("notes").Remove();
            Contact partial = new Contact();
            // FromXml returns false, yet it has still filled fields read before the failure, as
            // PhoneNumberPart2 shows.
            Assert.False(partial.FromXml(noNotes));
            Assert.Equal("56", partial.PhoneNumberPart2);
        }

        [Fact]
        public void PhoneNumberFormatsItsParts()
        {
            Assert.Equal("(030) 1234-56", Filled().PhoneNumber);
            Assert.Equal("", new Contact().PhoneNumber);
            // Missing parts still leave the brackets and hyphen around them, while a contact with
            // no parts gives an empty string.
            Assert.Equal("() 1234-", new Contact() { PhoneNumberPart1 = "1234" }.PhoneNumber);
        }
    }
}
