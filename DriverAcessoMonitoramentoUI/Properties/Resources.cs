using System.Drawing;

namespace DriverAcessoMonitoramento.Properties
{
    /// <summary>
    /// The window's images, embedded as PNG files beside this one (plain placeholders: a green and a
    /// red square for the status of each Inner).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Conectado
        {
            get { return Imagem("Conectado.png"); }
        }

        internal static Bitmap Desconectado
        {
            get { return Imagem("Desconectado.png"); }
        }

        private static Bitmap Imagem(string nome)
        {
            using (var arquivo = typeof(Resources).Assembly.GetManifestResourceStream("DriverAcessoMonitoramento.Properties." + nome))
            {
                return new Bitmap(Image.FromStream(arquivo));
            }
        }
    }
}
