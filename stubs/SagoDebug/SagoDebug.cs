// Stand-in for the SagoDebug library, which SoundBox only names in a using: the empty namespace.
namespace SagoDebug
{
}
