/*
 * Enums for zlib-style compression streams: direction, flush behaviour, stream and deflate
 * flavors, block progress and compression strategy.
 */
namespace BestHTTP.Decompression.Zlib
{
    public enum CompressionMode
    {
        Compress,
        Decompress
    }

    /// <summary>
    /// Top-level enums with no access modifier are internal, so ZlibStreamFlavor, DeflateFlavor and
    /// BlockState are visible only inside this assembly. ZlibStreamFlavor's explicit values mean
    /// its numbers do not follow position.
    /// </summary>
    enum ZlibStreamFlavor { ZLIB = 1950, DEFLATE = 1951, GZIP = 1952 };

    /// <summary>
    /// FlushType values run by position from None at 0 to Finish at 4.
    /// </summary>
    public enum FlushType { None, Partial, Sync, Full, Finish };

    enum DeflateFlavor { Store, Fast, Slow };

    enum BlockState { NeedMore, BlockDone, FinishStarted, FinishDone };

    public enum CompressionStrategy
    {
        /// <summary>
        /// The default strategy is probably the best for normal data.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The <c>Filtered</c> strategy is intended to be used for data produced by a filter (or
        /// predictor). Filtered data consists mostly of small values with a somewhat
        /// random distribution. In this case, the compression algorithm is tuned to
        /// compress them better.
        /// </summary>
        Filtered = 1,

        /// <summary>
        /// Using <c>HuffmanOnly</c> will force the compressor to do Huffman encoding only, with no
        /// string matching.
        /// </summary>
        HuffmanOnly = 2,
    }
}
