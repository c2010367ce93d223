/*
 * Plain contact record for people and companies, exchanged as JSON through Newtonsoft.Json; each
 * settable property just wraps its private field. Two read-only properties derive display text:
 * Address joins postal code, city and street, and Phone picks a single number. Properties without
 * a JsonProperty attribute use their own names in JSON.
 */
using Newtonsoft.Json;
using System;

namespace privitix.classes.entity
{
    public class Contact
    {

        private int id;
        private string contactCode;
        private string firstName;
        private string lastName;
        private string companyName;
        private string identyNr;
        private string personalNr;
        private string city;
        private string street;
        private string postalCode;
        private string telefon;
        private string mobile;
        private string telefonsearch;
        private string addresssearch;
        private int contactGroup;
        private string searchCode;
        private string country;
        private string email;

        /// <summary>
        /// Serialized under the JSON name "code" instead of the property name.
        /// </summary>
        [JsonProperty("code")]
        public string ContactCode
        {
            get { return contactCode; }
            set { contactCode = value; }
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }

        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }

        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }
 
        public string IdentyNr
        {
            get { return identyNr; }
            set { identyNr = value; }
        }

        /// <summary>
        /// Serialized under the JSON name "number", so JSON readers and writers must use that name
        /// rather than PersonalNr.
        /// </summary>
        [JsonProperty("number")]
        public string PersonalNr
        {
            get { return personalNr; }
            set { personalNr = value; }
        }

        /// <summary>
        /// Joined with single spaces in postal code, city, street order, e.g. "12345 Town Main
        /// Street". A null part leaves an empty gap between the spaces. Being get-only, it is
        /// written to JSON but not read back.
        /// </summary>
        public string Address
        {
            get { return PostalCode + " " + City + " " + Street; }
        }


        /// <summary>
        /// Prefers Mobile and falls back to Telefon only when Mobile is null or empty; Telefon may
        /// itself be null. Like Address, it is get-only.
        /// </summary>
        public string Phone
        {
            get
            {
                if(String.IsNullOrEmpty(Mobile))
                {
                    return Telefon;
                }
                return Mobile;
            }
            
        }

        public string Telefon
        {
            get { return telefon; }
            set { telefon = value; }
        }

        public string Mobile
        {
            get { return this.mobile; }
            set { this.mobile = value; }
        }

        public string City
        {
            get { return city; }
            set { city = value; }
        }

        public string Street
        {
            get { return street; }
            set { street = value; }
        }
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        public string Country
        {
            get { return country; }
            set { country = value; }
        }
 

        public string PostalCode
        {
            get { return postalCode; }
            set { postalCode = value; }
        }

        public int ContactGroup
        {
            get { return contactGroup; }
            set { contactGroup = value; }
        }
        /// <summary>
        /// TelefonSearch and AddressSearch are stored values of their own, not computed from
        /// Telefon or the address fields.
        /// </summary>
        public string TelefonSearch
        {
            get { return telefonsearch; }
            set { telefonsearch = value; }
        }
        public string AddressSearch
        {
            get { return addresssearch; }
            set { addresssearch = value; }
        }
        public string SearchCode
        {
            get { return searchCode; }
            set { searchCode = value; }
        }

        public Contact() { }
    }
}
