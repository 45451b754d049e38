// Stand-in for the maker's biometric board library Brimeno.ComunicacaoBio (not available here):
// only what the driver uses. The driver picks the kind of board in
// AbstractRequisicaoBio.DefinirTecnologia; QuantidadeBiometrias passes 4 (BIO_NORMAL).
namespace Brimeno.ComunicacaoBio.Enumeradores
{
    public enum TypeComunicacaoBio
    {
        BIO_30_HZ = 0,      // LC board
        BIO_LFD = 1,        // LFD board
        BIO_4_0 = 2,        // any board on terminal firmware 5
        BIO_SEF_FACIAL = 3, // LM board
        BIO_NORMAL = 4,     // FIM board, 404-byte templates
        BIO_LIGHT = 5       // FIM Light board, 400-byte templates
    }
}
