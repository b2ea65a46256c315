namespace Code.Infrastructure.Particles
{
    /// <summary>
    /// Names one particle system: its partition and its id inside it.
    /// </summary>
    public readonly struct ParticlePartitionIDPair
    {
        public readonly ParticlePartition Partition;
        public readonly int Id;

        public ParticlePartitionIDPair(ParticlePartition partition, int id)
        {
            Partition = partition;
            Id = id;
        }
    }
}
