/*
 * Describes a coin or note category with its value and bank-transfer flag, built empty or from a
 * data row.
 */
using System;
using System.Data;

namespace privitix.classes.entity
{
    /// <summary>
    /// Currency and coins object
    /// </summary>
    public class CoinNote
    {
        public int Amount { get; set; }
        public string CoinCategory { get; set; }
        public string Description { get; set; }
        public decimal Value { get; set; }
        public bool BankTransfer { get; set; }


        public CoinNote() { }

        /// <summary>
        /// Amount is not read from the row and stays 0. The Convert calls throw on a DBNull cell,
        /// while DBNull text fields become empty strings.
        /// </summary>
        public CoinNote(DataRow data)
        {
            CoinCategory = data["CoinCategory"].ToString();
            Description = data["Description"].ToString();
            Value = Convert.ToDecimal(data["Value"]);
            BankTransfer = Convert.ToBoolean(data["BankTransfer"]);
        }
    }
}
