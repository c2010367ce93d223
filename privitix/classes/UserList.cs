/*
 * Loads all users and their payment permissions from the local database once, at construction, and
 * answers lookups and credential checks from that in-memory list. A password is compared as the
 * uppercase hex SHA-1 of the password plus a global salt, computed by GetSHA1HashData. A lookup
 * that finds nothing or throws returns false or null instead of passing the error on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace privitix.classes
{
    public class UserList
    {
        public List<privitix.classes.entity.User> UserDataList
        {
            get { return m_users; }
        }    

        public List<privitix.classes.entity.UserPaymentPermission> UserPaymentPermissionList
        {
            get { return m_userPaymentPermissions; }
        }

        private List<privitix.classes.entity.User> m_users = new List<privitix.classes.entity.User>();
        private List<privitix.classes.entity.UserPaymentPermission> m_userPaymentPermissions = new List<privitix.classes.entity.UserPaymentPermission>();

        /// <summary>
        /// Permissions are loaded before users so that each user's GrantedPaymentIdList can be
        /// filtered from them by UserId. Any failure is logged and leaves the user list empty,
        /// while permissions already added stay in place.
        /// </summary>
        public UserList()
        {
            try{
                DataTable Resultat = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.UserList, DataBase.DatabaseType.LocaleDatabase);

                DataTable _userPaymentPermissionTable = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.UserPaymentCategories, DataBase.DatabaseType.LocaleDatabase);
                foreach (DataRow _row in _userPaymentPermissionTable.Rows)
                {
                    m_userPaymentPermissions.Add(new entity.UserPaymentPermission(_row));
                }

                foreach (DataRow Zeile in Resultat.Rows)
                {
                    privitix.classes.entity.User _user = new entity.User(Zeile);
                    _user.GrantedPaymentIdList =
                        m_userPaymentPermissions.Where(q => q.UserId == _user.Id).Select(q => q.PaymentId).ToList();
                    m_users.Add(_user);
                }

                Resultat = null;
            }catch (Exception ex){
                Log.LogError(ex, "User.Users", true);
                m_users = new List<entity.User>();
            }
        }

        /// <summary>
        /// Matches IdentityNr case-sensitively, whereas GetUser(string) ignores case; null or empty
        /// input returns false.
        /// </summary>
        public bool Exists(string IdentityNr){
            if (string.IsNullOrEmpty(IdentityNr))
                return false;
            return m_users.Select(_users => new { _users }).Where(_users => string.Equals(_users._users.IdentityNr, IdentityNr, StringComparison.Ordinal)).Count() > 0;
        }

        /// <summary>
        /// Hashes the given password with the salt and compares the result to the stored PassWord.
        /// The user name match is case-sensitive here but not in GetUser(string, string).
        /// </summary>
        public bool Exists(string UserName, string Password){
            string PWHash = GetSHA1HashData(Password + GlobalVars.Setting.PassWordSalt);
            return m_users.Select(_users => new { _users }).Where(_users => _users._users.UserName == UserName && _users._users.PassWord == PWHash).Count() > 0;
        }

        public bool Exists(int UserNr){
            return m_users.Select(_users => new { _users }).Where(_users => _users._users.UserNr == UserNr).Count() > 0;
        }

        public privitix.classes.entity.User GetUser(string IdentityNr){
            try{
                if (string.IsNullOrEmpty(IdentityNr))
                    return null;
                // Returns the first match in load order, or null when none matches.
                return (from q in m_users where string.Equals(q.IdentityNr, IdentityNr, StringComparison.OrdinalIgnoreCase) select q).FirstOrDefault();
            }catch{
                return null;
            }
        }

        public privitix.classes.entity.User GetUser(string UserName, string Password){
            try{
                string PWHash = GetSHA1HashData(Password + GlobalVars.Setting.PassWordSalt);
                // First throws when no user matches, and the catch turns that into null; with
                // duplicates, the first user in load order wins.
                return m_users.Select(_users => new { _users }).Where(_users => _users._users.UserName.Equals(UserName,StringComparison.OrdinalIgnoreCase) && _users._users.PassWord == PWHash).First()._users;
            }catch{
                return null;
            }
        }

        /// <summary>
        /// Same First-and-catch pattern: returns the first user with this UserNr, or null.
        /// </summary>
        public privitix.classes.entity.User GetUser(int UserNr){
            try{
                return m_users.Select(_users => new { _users }).Where(_users => _users._users.UserNr == UserNr).First()._users;
            }catch{
                return null;
            }
        }

        /// <summary>
        /// Matches on Id; returns null when no user has it.
        /// </summary>
        public privitix.classes.entity.User GetUserById(int Id){
            try{
                return m_users.Select(_users => new { _users }).Where(_users => _users._users.Id == Id).First()._users;
            }catch{
                return null;
            }
        }

        public privitix.classes.entity.User GetUserByUserName(string UserName){
            try{
                // Exact, case-sensitive user name match; null when absent.
                return m_users.Select(_users => new { _users }).Where(_users => _users._users.UserName == UserName).First()._users;
            }
            catch{
                return null;
            }
        }

        //Hashwert erstellen
        public static string GetSHA1HashData(string data){
            // Hashes the bytes of the text under Encoding.Default, so characters outside ASCII
            // hash according to that encoding. The 20-byte digest becomes 40 hex characters.
            SHA1 sha1 = SHA1.Create();
            //convert the input text to array of bytes
            byte[] hashData = sha1.ComputeHash(Encoding.Default.GetBytes(data));

            return ByteArrayToString(hashData);
        }

        //Hashwert als string&
        public static string ByteArrayToString(byte[] ba){
            // Writes two lowercase hex digits per byte and then uppercases the whole string, so
            // byte 0x0A becomes "0A"; the capacity is exactly two characters per byte.
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString().ToUpper();
        }
    }
}
