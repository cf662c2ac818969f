// Stand-in for the SagoLeapIO library, which SoundBox only names in a using: the empty namespace.
namespace SagoLeapIO
{
}
