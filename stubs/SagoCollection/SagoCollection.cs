// Stand-in for the SagoCollection library, which SoundBox only names in a using: the empty namespace.
namespace SagoCollection
{
}
