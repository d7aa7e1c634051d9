/*
 * Explicitly numbered file categories, with All (0) apart from seven concrete kinds.
 */
namespace DFSSearchUI.Models
{

    public enum FileTypeEnum
    {
        All = 0,
        Doc = 1,
        Img = 2,
        Video = 3,
        Audio = 4,
        Package = 5,
        Folder = 6,
        Other = 7
    }
}
