/*
 * Identifies a row by an id plus a hash string, with value equality so instances can be compared
 * or used as set and dictionary keys.
 */
using System;

namespace privitix.classes.entity
{
    class DataRowHashed
    {
        public long Id { get; set; }
        public string RowHash { get; set; }

        public DataRowHashed() { }

        public DataRowHashed(long Id, String RowHash)
        {
            this.Id = Id;
            this.RowHash = RowHash;
        }
        public override bool Equals(object obj)
        {
            // Two instances are equal only when they have the exact same runtime type and matching
            // Id and RowHash.
            if (obj == null || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            else
            {
                DataRowHashed data = (DataRowHashed)obj;
                return (this.Id == data.Id) && (this.RowHash == data.RowHash);
            }
        }

        /// <summary>
        /// RowHash must be non-null, because its GetHashCode is called directly.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.Id.GetHashCode() ^ this.RowHash.GetHashCode());
        }

        public override string ToString()
        {
            return String.Format("{0}, {1}", this.Id.ToString(), this.RowHash);
        }
    }
}
