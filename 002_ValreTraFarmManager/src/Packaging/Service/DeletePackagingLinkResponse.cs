/*
 * Empty response returned once a packaging link delete has been handled.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Packaging.Service
{
    public class DeletePackagingLinkResponse : Response
    {
    }
}
