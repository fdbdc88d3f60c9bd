namespace ShardGame{
    /// <summary>
    /// What tapping a shard does: add a point, take points, add time or collect every other shard.
    /// </summary>
    public enum E_SHARD_TYPE {
        S_PLUS_ONE,
        S_MINUS_ONE,
        S_PLUS_TIME,
        S_COLLECT_ALL
    }
}
