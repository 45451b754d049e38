/*
 * Builds the list of cards without a fingerprint and sends it to the Inner as a single packet.
 * Processar sets the next states, calls MontarLista to fill the comando and dados fields, sends
 * them, then records a notification. MontarLista chooses the command, capacity and digit count
 * from the firmware version. Because the packet lives in fields of the shared singleton,
 * MontarLista must run before each send. Any exception is logged and switches the Inner to
 * Reconectar.
 */
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using System;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Envia lista de usuários sem digitais para o inner
    /// </summary>
    public class ListaUsuarioSemDigital : AbstractEstados
    {
        #region REPERTÓRIOS
        /// <summary>
        /// Command code and packet bytes from the last MontarLista call; EnviarDados reads them
        /// right after that call.
        /// </summary>
        private byte comando = 0;
        private byte[] dados = null;
        #endregion

        #region  ATRIBUTOS
        private static ListaUsuarioSemDigital envia;
        #endregion

        #region  MÉTODOS

        /// <summary>
        /// Retorna uma instância da classe.
        /// </summary>
        /// <returns></returns>
        public static ListaUsuarioSemDigital getInstance()
        {
            // Only one instance exists, so comando and dados are shared by every Inner this state
            // processes.
            if (envia == null)
            {
                envia = new ListaUsuarioSemDigital();
            }
            return envia;
        }

        /// <summary>
        /// Processa o estado envia lista de usuários sem digitais para o inner.
        /// </summary>
        /// <param name="innerAtual">Equipamento referência</param>
        /// <param name="comunicacao">Nome da comunicação.</param>

        public override void Processar(Acesso.Entidades.AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                bool retorno = false;
                // Both states are set before the send. If a later step throws, the catch replaces
                // EstadoAtual with Reconectar, but ProximoEstado still holds
                // MensagemApresentacaoOffline.
                innerAtual.ProximoEstado = MensagemApresentacaoOffline.getInstance();
                innerAtual.EstadoAtual = AguardarComando.getInstance();

                MontarLista(innerAtual);


                retorno = comunicacao.EnviarDados(innerAtual.IP, comando, dados);


                ValidarRetorno(retorno, innerAtual, getInstance());

                // The notification is added after ValidarRetorno whatever retorno is, so it is
                // also written when the send returns false.
                NotificacaoDAO.getInstance().Adicionar(new Notificacao(innerAtual.Dispositivo, "Lista de usuários sem digital enviada para o Inner "));
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Estados.Reconectar.getInstance();
            }
        }

        /// <summary>
        /// Monta a lista de usuários sem digitais
        /// </summary>
        /// <param name="innerAtual">Equipamento referência</param>
        public void MontarLista(Acesso.Entidades.AbstractInner innerAtual)
        {
            //Versão 1.11
            if (innerAtual.Firmware.VersaoAlta == 1 && innerAtual.Firmware.VersaoBaixa == 11)
            {
                // Fixed capacity: 500 slots of 10 digits gives 500 * 5 + 2 = 2502 bytes whatever
                // the real card count. More cards than slots makes Array.Copy throw, and Processar
                // catches that.
                UsuariosComando129(innerAtual, 500, 10);
            }

            //Versão 3.00
            else if (innerAtual.Firmware.VersaoAlta == 3 && innerAtual.Firmware.VersaoBaixa == 0)
            {
                UsuariosComando129(innerAtual, 1000, 10);
            }
            //Versões 3.xx (3.00 NÃO INCLUSOS)
            else if (innerAtual.Firmware.VersaoAlta == 3)
            {
                // This branch holds 250 cards. The value must fit the byte parameter, which is
                // also written as the packet's first byte.
                UsuariosComando124(innerAtual, 250);
            }
            //Versões 4.xx
            else if (innerAtual.Firmware.VersaoAlta == 4)
            {
                UsuariosComando137(innerAtual, 1000, 10);
            }
            //Versões >= 5.xx
            else if (innerAtual.Firmware.VersaoAlta >= 5)
            {
                // Capacity equals the real count, so there are no spare slots unless cards are
                // skipped. For example, 3 cards of 16 digits give 3 * 8 + 2 = 26 bytes.
                UsuariosComando129(innerAtual, innerAtual.Templates.CartoesSemDigital.Count, 16);
            }
        }


        /// <summary>
        /// Comando 129 para montar o pacote dos usuários sem digitais (versões 1.11, 3.00 e 5.xx ou superior).
        /// </summary>
        /// <param name="innerAtual">Equipmaneto referência</param>
        private void UsuariosComando129(Acesso.Entidades.AbstractInner innerAtual, int quantidadeUsuarios, int quantidadeDigitos)
        {
            comando = 129;
            // Each card takes quantidadeDigitos / 2 bytes, and 2 more bytes at the front hold the
            // user count. With 1000 users and 10 digits this is 1000 * 5 + 2 = 5002.
            int tamanhoPacote = (quantidadeUsuarios * (quantidadeDigitos / 2)) + 2;
            int aux = 2;
            dados = new byte[tamanhoPacote];
            // Convert.ToInt16 throws OverflowException above 32767. BitConverter writes the two
            // bytes in the machine's byte order.
            byte[] tamanhoUsers = BitConverter.GetBytes(Convert.ToInt16(quantidadeUsuarios));
            byte[] cartao = null;
            comando = 129;

            Array.Copy(tamanhoUsers, dados, tamanhoUsers.Length);
            for (int i = 0; i < innerAtual.Templates.CartoesSemDigital.Count; i++)
            {
                // Shorter numbers are left-padded with '0' to the full width, so "12345" becomes
                // "0000012345" before conversion. Longer ones are skipped, and their slot ends up
                // as 0xFF filler.
                if (innerAtual.Templates.CartoesSemDigital[i].Length <= quantidadeDigitos)
                    cartao = Utils.ConverterNumeroCartaoParaBCD(
                        innerAtual.Templates.CartoesSemDigital[i].PadLeft(quantidadeDigitos, '0'),
                                                                       quantidadeDigitos / 2);
                else
                {
                    Log.GetInstance().GravaLogException(innerAtual.Dispositivo, string.Format("Usuário com mais de {0} digitos não será inserido na lista de usuários sem digital", quantidadeDigitos));
                    continue;
                }

                // aux is the next free offset. It advances by the converted card's actual length,
                // not by a fixed slot size.
                Array.Copy(cartao, 0, dados, aux, cartao.Length);
                aux += cartao.Length;
            }
            // Slots left unused, by unfilled capacity or skipped cards, are set to 0xFF. For
            // example, 2 cards in the 2502-byte packet leave bytes 12 to 2501 as 0xFF.
            for (int i = aux; i < tamanhoPacote; i++)
            {
                dados[i] = 0xff;
            }
        }
        /// <summary>
        /// Comando 124 para montar o pacote dos usuários sem digitais para versões 3.xx (exceto 3.00)
        /// </summary>
        /// <param name="innerAtual">Equipmaneto referência</param>
        private void UsuariosComando124(Acesso.Entidades.AbstractInner innerAtual, byte quantidadeUsuarios)
        {
            int quantidadeDigitos= 10; //Cartões até 10 digitos
            comando = 124;
            // The 124 layout uses one count byte instead of two. With 250 users this is 250 * 5 +
            // 1 = 1251 bytes, and cards start at offset 1.
            int tamanhoPacote = (quantidadeUsuarios * (quantidadeDigitos / 2)) + 1;
            byte[] cartao = null;
            int aux = 1;
            dados = new byte[tamanhoPacote];

            // The header holds the capacity passed in, not the number of cards actually copied.
            dados[0] = quantidadeUsuarios;//Número máximo de usuários enviados no pacote

            for (int i = 0; i < innerAtual.Templates.CartoesSemDigital.Count; i++)
            {
                if (innerAtual.Templates.CartoesSemDigital[i].Length <= quantidadeDigitos)
                    cartao = Utils.ConverterNumeroCartaoParaBCD(
                        innerAtual.Templates.CartoesSemDigital[i].PadLeft(quantidadeDigitos, '0'),
                                                                       quantidadeDigitos / 2);
                else
                {
                    Log.GetInstance().GravaLogException(innerAtual.Dispositivo, string.Format("Usuário com mais de {0} digitos não será inserido na lista de usuários sem digital", quantidadeDigitos));
                    continue;
                }

                Array.Copy(cartao, 0, dados, aux, cartao.Length);
                aux += cartao.Length;
            }

            // Padding works as in the 129 layout: every byte after the last copied card becomes
            // 0xFF.
            for (int i = aux; i < tamanhoPacote; i++)
            {
                dados[i] = 0xff;
            }
        }

        /// <summary>
        /// Comando para montar o pacote dos usuários sem digitais para versões 4.xx.
        /// </summary>
        /// <param name="innerAtual">Equipmaneto referência</param>
        private void UsuariosComando137(Acesso.Entidades.AbstractInner innerAtual, int quantidadeUsuarios, int quantidadeDigitos)
        {
            comando = 137;
            // Same layout as the 129 packet: a two-byte count, then 1000 slots of 5 bytes, giving
            // 5002 bytes.
            int tamanhoPacote = (quantidadeUsuarios * (quantidadeDigitos / 2)) + 2;
            int aux = 2;
            dados = new byte[tamanhoPacote];
            byte[] tamanhoUsers = BitConverter.GetBytes(Convert.ToInt16(quantidadeUsuarios));
            byte[] cartao = null;
            comando = 129;

            Array.Copy(tamanhoUsers, dados, tamanhoUsers.Length);
            for (int i = 0; i < innerAtual.Templates.CartoesSemDigital.Count; i++)
            {
                if (innerAtual.Templates.CartoesSemDigital[i].Length <= quantidadeDigitos)
                    cartao = Utils.ConverterNumeroCartaoParaBCD(
                        innerAtual.Templates.CartoesSemDigital[i].PadLeft(quantidadeDigitos, '0'),
                                                                       quantidadeDigitos / 2);
                else
                {
                    // Cards wider than 10 digits are logged and skipped, and the loop continues
                    // with the next card.
                    Log.GetInstance().GravaLogException(innerAtual.Dispositivo, string.Format("Usuário com mais de {0} digitos não será inserido na lista de usuários sem digital", quantidadeDigitos));
                    continue;
                }

                Array.Copy(cartao, 0, dados, aux, cartao.Length);
                aux += cartao.Length;
            }
            // Remaining slots after the copied cards are filled with 0xFF.
            for (int i = aux; i < tamanhoPacote; i++)
            {
                dados[i] = 0xff;
            }
        }
        #endregion

    }
}
