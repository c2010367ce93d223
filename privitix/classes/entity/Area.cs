/*
 * Models an area with id, description and sort code, built empty or from a data row holding
 * ID_Area and AreaDesc.
 */
using System.Data;

namespace privitix.classes.entity
{
    /// <summary>
    /// Area and Row Model
    /// </summary>
    public class Area
    {
        public int Id { get; set; }
        public string Description { get; set; }


        public int SortCode { get; set; }


        public Area()
        {
        }

        /// <summary>
        /// SortCode is not read from the row and stays 0.
        /// </summary>
        public Area(DataRow Data)
        {
            Id = System.Convert.ToInt32(Data["ID_Area"]);
            Description = Data["AreaDesc"].ToString();
        }
    }
}
