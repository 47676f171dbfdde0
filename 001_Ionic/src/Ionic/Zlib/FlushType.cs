/*
 * Flush levels from None to Finish, where None is zero and Finish is four.
 */
namespace Ionic.Zlib {
    public enum FlushType {
        None,
        Partial,
        Sync,
        Full,
        Finish
    }
}
