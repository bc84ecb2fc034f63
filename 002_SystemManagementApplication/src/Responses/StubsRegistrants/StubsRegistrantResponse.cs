/*
 * Holds a registrant's name, county, address and birth date, and derives display strings from
 * them. CityStateZip feeds AddressAsHtmlString, which feeds CountyAndAddressAsHtmlString, and each
 * is recomputed from the current fields on every read.
 */
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Responses.StubsRegistrants;

public class StubsRegistrantResponse
{
    public int Id { get; set; }
    public int RegistrantId { get; set; }
    public string? FirstName { get; set; }
    public string? MiddleName { get; set; }
    public string? LastName { get; set; }
    public string? County { get; set; }
    public string? AddressLine1 { get; set; }
    public string? AddressLine2 { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? ZipCode { get; set; }
    public DateTime? DateOfBirth { get; set; }

    #region Presentation Methods
    /// <summary>
    /// Reuses the domain entity's static helper instead of formatting the name here.
    /// </summary>
    public string LastFirstMiddle => StubNorbeNorRegistrant.CalculateLastFirstMiddle(FirstName, MiddleName, LastName);
    public string CityStateZip
    {
        get
        {
            string nl = City ?? string.Empty;
            if (!string.IsNullOrEmpty(nl) && !string.IsNullOrEmpty(State))
            {
                nl = $"{nl}, ";
            }

            if (!string.IsNullOrEmpty(State))
            {
                nl = $"{nl}{State ?? string.Empty}";
            }

            if (!string.IsNullOrEmpty(nl) && !string.IsNullOrEmpty(ZipCode))
            {
                nl = $"{nl} ";
            }

            if (!string.IsNullOrEmpty(ZipCode))
            {
                nl = $"{nl}{ZipCode ?? string.Empty}";
            }

            return nl;
        }
    }
    public string AddressAsHtmlString
    {
        get
        {
            string nl = AddressLine1 ?? string.Empty;
            if (!string.IsNullOrEmpty(AddressLine2))
            {
                nl = $"{nl}<br />{AddressLine2}";
            }

            if (!string.IsNullOrEmpty(nl) && !string.IsNullOrEmpty(CityStateZip))
            {
                nl = $"{nl}<br />";
            }

            nl = $"{nl}{CityStateZip}";

            return nl;
        }
    }
    public string CountyAndAddressAsHtmlString
    {
        get
        {
            string nl = County ?? string.Empty;
            if (!string.IsNullOrEmpty(nl) && !string.IsNullOrEmpty(AddressAsHtmlString))
            {
                nl = $"{nl}<br />";
            }

            nl = $"{nl}{AddressAsHtmlString}";

            return nl;
        }
    }
    #endregion
}
