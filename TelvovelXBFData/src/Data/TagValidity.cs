/*
 * Three-valued validity returned by ITag's ConfigurationValid and PerformanceValid properties.
 */
namespace Telvovel.XBF.Data
{
	public enum TagValidity
	{
		Invalid,
		Valid,
		Unknown
	}
}
