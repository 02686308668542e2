/*
 * Plain grouping of a publication name, an edition number and an edition date string.
 */
namespace ZalvoLio.Models
{
    public class PubEdition
    {
        public string Publication { get; set; }
        public int Edition { get; set; }
        public string EditionDate { get; set; }
    }
}
