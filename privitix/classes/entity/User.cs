/*
 * Represents a user read from a database row, with an inactivity timeout and payment permissions.
 * Setting LastLoginTime also sets LastActionTime, and IsValid stays true for lock_seconds after
 * the last action. AllPaymentsGranted evaluates GrantedPaymentIdList once and caches the answer,
 * so the list has to be filled before the first read. UserPaymentPermission holds one
 * user-to-payment-category pair from a row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows;

namespace privitix.classes.entity
{
    public class User
    {

        public int Id { get; set; }
        public int? UserNr { get; set; }
        public string IdentityNr { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Left out when the user is serialized with Newtonsoft JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string PassWord { get; set; }
        public long OfflinePOSAuthorizationType { get; set; }
        /// <summary>
        /// Getter-only and set only by the row constructor, so users made with the parameterless
        /// constructor are never admin.
        /// </summary>
        public bool IsAdmin { get; } = false;
        public bool ManualLogin { get; set; } = false;

        public User()
        { }

        public User( DataRow drUser )
        {
            Id = Convert . ToInt32 ( drUser [ "ID_User" ] );
            if ( !Convert . IsDBNull ( drUser [ "UserNr" ] ) )
            {
                UserNr = Convert . ToInt32 ( drUser [ "UserNr" ] );
            }
            else
            {
                UserNr = null;
            }
            // Stored in lower case; a DBNull value becomes an empty string.
            IdentityNr = drUser [ "IdentityNr" ] . ToString ( ) . ToLower ( );
            UserName = drUser [ "UserName" ] . ToString ( );
            PassWord = drUser [ "PassWord" ] . ToString ( );
            OfflinePOSAuthorizationType = Convert . ToInt32 ( drUser [ "ID_OfflinePOSAuthorizationType" ] );
            // Bit 0x1000000 of the authorization type grants admin. The user is also admin if the
            // non-empty name appears as a whole entry in the ";"-separated Admin list.
            IsAdmin = ( OfflinePOSAuthorizationType & 0x1000000 ) > 0 || ( drUser [ "UserName" ] . ToString ( ) . Length > 0 && ( ";" + GlobalVars . Setting . Admin . ToLower ( ) + ";" ) . IndexOf ( ";" + drUser [ "UserName" ] . ToString ( ) . ToLower ( ) + ";" ) > -1 );
        }
        private DateTime m_lastLoginTime;
        public List<int> GrantedPaymentIdList {get;set;} = new List<int> ( );
        public DateTime LastLoginTime { get { return m_lastLoginTime; } set { m_lastLoginTime = value; m_lastActionTime = value; } }
        private DateTime m_lastActionTime;
        public DateTime LastActionTime
        {
            get
            {
                return m_lastActionTime;
            }
            set
            {
                this . m_lastActionTime = value;
                // ManualLogin must already be set for the 30-second bonus to apply; LastLoginTime
                // writes the field directly and gets no bonus. Example: lock_seconds 60 and a
                // manual action at 12:00:00 store 12:00:30, so the user stays valid until just
                // before 12:01:30.
                if ( ManualLogin )
                {
                    m_lastActionTime = m_lastActionTime . AddSeconds ( 30 );
                }
            }
        }
        public bool IsValid
        {
            get
            {
                // The comparison is strict, so the user turns invalid exactly lock_seconds after
                // the stored action time.
                return ( this . LastActionTime . AddSeconds ( GlobalVars . Setting . lock_seconds ) > DateTime . Now );
            }
        }
        private Boolean? _allPaymentsGranted = null;
        public Boolean AllPaymentsGranted
        {
            get
            {
                if ( _allPaymentsGranted == null )
                {
                    // An empty list means every payment is allowed; ids added after this first
                    // read do not change the cached answer.
                    _allPaymentsGranted = ( GrantedPaymentIdList . Count == 0 );
                }
                return ( Boolean ) _allPaymentsGranted;
            }
        }
    }
    public class UserPaymentPermission
    {      
        public int UserId { get; set; }
        public int PaymentId { get; set; }
        public UserPaymentPermission()
        { }
        public UserPaymentPermission ( DataRow Data )
        {
            this . UserId = Convert . ToInt32 ( Data [ "ID_User" ] );
            this . PaymentId = Convert . ToInt32 ( Data [ "ID_ContactPaymentCategory" ] );
        }
    }
    
}
