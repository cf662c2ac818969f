// Stand-in for the SagoAnimation library, which SoundBox only names in a using: the empty namespace.
namespace SagoAnimation
{
}
