/*
 * Internal block states: NeedMore, BlockDone, FinishStarted and FinishDone, numbered from zero.
 */
namespace Ionic.Zlib {
    internal enum BlockState {
        NeedMore,
        BlockDone,
        FinishStarted,
        FinishDone
    }
}
