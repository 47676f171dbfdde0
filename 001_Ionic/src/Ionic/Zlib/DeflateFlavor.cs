/*
 * Internal deflate variants named Store, Fast and Slow, in that order.
 */
namespace Ionic.Zlib {
    internal enum DeflateFlavor {
        Store,
        Fast,
        Slow
    }
}
