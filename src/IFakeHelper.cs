/*
 * Contract for generating sample text, contact details, recent dates and numbers, the latter two
 * nullable.
 */
namespace Oblalix.Web.Common;

public interface IFakeHelper
{
    string UserName();
    string Email();
    string Password();

    string FullName();

    string PhoneNumber();

    DateTime? DateRecent();

    string WordEN();

    string WordCN();
    int? Number(int min = 101, int max = 8001);
}
