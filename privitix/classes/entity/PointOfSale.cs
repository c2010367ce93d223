/*
 * Holds a point of sale's id and description, read from the ID_ContactPos and ContactPosDesc
 * columns of a row or set directly.
 */
using System;
using System.Data;

namespace privitix.classes.entity
{
internal class PointOfSale
{
    #region Constructors

    public PointOfSale()
    {
    }

    public PointOfSale(DataRow Data)
    {
        Id = Convert.ToInt32(Data["ID_ContactPos"]);
        Description = Data["ContactPosDesc"].ToString();
    }

    #endregion Constructors

    #region Properties

    public int Id { get; set; }
    public string Description { get; set; }

    #endregion Properties
}
}
