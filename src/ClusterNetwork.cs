namespace BrivaTia
{
    /// <summary>
    /// Works on a library of kind Cluster; each call of Cluster.ClusterNetwork() makes a new one.
    /// </summary>
    public class ClusterNetwork
    {
        private readonly Cluster cluster;

        internal ClusterNetwork(Cluster cluster)
        {
            this.cluster = cluster;
        }
    }
}
