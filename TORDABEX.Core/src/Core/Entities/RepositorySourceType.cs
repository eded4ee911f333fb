/*
 * Repository source kinds numbered from zero, so WebService is the enum's default value.
 */
namespace TORDABEX.Core.Entities
{
    public enum RepositorySourceType
    {
        WebService = 0,
        TeamFoundationService = 1,
        Subversion = 2,
        SQLServer = 3,
        TCP = 4,
        FTP = 5,
        LocalFile = 6
    }
}
