// Stand-in for Google.GData.Extensions: the values that entries of Calendar.cs and Contacts.cs hold.
namespace Google.GData.Extensions
{
    public class When
    {
        public System.DateTime StartTime { get; set; }
        public System.DateTime EndTime { get; set; }
        public bool AllDay { get; set; }
    }

    public class Where
    {
        public string ValueString { get; set; }
    }

    public class Recurrence
    {
        public string Value { get; set; }
    }

    public class Name
    {
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string FullName { get; set; }
    }

    public class EMail
    {
        /// <summary>
        /// Parameterless construction is private in this stub, unlike the library's EMail, which
        /// has a public one.
        /// </summary>
        private EMail()
        {
        }

        public EMail(string sAddress)
        {
            Address = sAddress;
        }

        public string Address { get; set; }
        public string Rel { get; set; }
        public bool Primary { get; set; }
    }

    public class PhoneNumber
    {
        private PhoneNumber()
        {
        }

        public PhoneNumber(string sValue)
        {
            Value = sValue;
        }

        public string Value { get; set; }
        public string Rel { get; set; }
        public bool Primary { get; set; }
    }

    public class IMAddress
    {
        public IMAddress()
        {
        }

        public IMAddress(string sAddress)
        {
            Address = sAddress;
        }

        public string Address { get; set; }
        public string Protocol { get; set; }
        public string Rel { get; set; }
        public bool Primary { get; set; }
    }

    public class StructuredPostalAddress
    {
        public string Rel { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string Postcode { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string FormattedAddress { get; set; }
    }

    public class Organization
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
    }
}
