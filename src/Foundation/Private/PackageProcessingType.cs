/*
 * Names the two ways a package is processed: created new, or opened.
 */
namespace PRIRETIA.ACE.PCKGHLP.Foundation.Private
{
    public enum PackageProcessingType
    {
        Create, Open
    }
}
