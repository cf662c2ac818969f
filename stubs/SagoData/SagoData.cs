// Stand-in for the SagoData library, which SoundBox only names in a using: the empty namespace.
namespace SagoData
{
}
