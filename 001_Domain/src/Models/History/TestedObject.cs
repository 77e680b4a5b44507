/*
 * Immutable record for one tested object: a required name, an optional description, RFID and
 * barcode as Maybe values, and a back-reference to its Site.
 */
using Common;

namespace Domain.Models.History;
public record TestedObject
{
    public TestedObject(string name, Maybe<string> description, Maybe<string> RFID, Maybe<string> barcode, Site site)
    {
        Name = name;
        Description = description;
        this.RFID = RFID;
        Barcode = barcode;
        Site = site;
    }

    public string Name { get; }
    public Maybe<string> Description { get; }
    public Maybe<string> RFID { get; }
    public Maybe<string> Barcode { get; }

    public Site Site { get; }

    /// <summary>
    /// Returns only Name, so logs show the name alone.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }
}
