/*
 * The parts of a postal address, plus a value for unstructured address text.
 */
namespace Calretec.Helpers
{
    public enum AddressField
    {
        Name = 0,
        Street = 1,
        City = 2,
        PostalCode = 3,
        Country = 4,
        Region = 5,
        UnstructuredAddress = 6,
    }
}
