/*
 * Turns the oldest pending ticket of a device into the current access request and moves the
 * device's state machine forward. CarregarInformacoesAcesso copies the ticket's fields into
 * AcessoAtual, and VerificarLeitor picks the reader from the origin. The card text is then built
 * by one of two layouts and trimmed for older Wiegand firmware. Finally the code either sends an
 * entry-or-exit message or passes the request to RequisitarAcesso. The steps share
 * innerAtual.AcessoAtual and Bilhetes[0], so Origem and Complemento must be set before the reader
 * and card are resolved.
 */
using System;
using System.Collections.Generic;
using Tallania.Entidades;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoService.LOG;
using static DriverAcessoService.Acesso.Estados.Enumeradores;

namespace DriverAcessoService.Acesso.Entidades
{
    public class SolicitarAcesso
    {
        /// <summary>
        /// Requires at least one ticket in Bilhetes. The ticket is removed on success and on
        /// failure, so a failing ticket is dropped rather than retried, and the exception still
        /// reaches the caller.
        /// </summary>
        public void CarregarInformacoesAcesso(AbstractInner innerAtual, ComunicacaoInner comunicacao)
        {
            try
            {
                innerAtual.AcessoAtual.EstatusLiberacao = FLiberaAcesso.AGUARDANDO_RESPOSTA;
                innerAtual.AcessoAtual.Complemento = innerAtual.Bilhetes[0].Complemento;
                innerAtual.AcessoAtual.Origem = innerAtual.Bilhetes[0].Origem;
                innerAtual.AcessoAtual.DataAcesso = innerAtual.Bilhetes[0].Data;
                innerAtual.AcessoAtual.DataSolicitacao = DateTime.Now;

                VerificarLeitor(innerAtual);

                innerAtual.AcessoAtual.Cartao = MontarCartaoConformePadrao(innerAtual);
                VerificaWiegandFacilityCode(innerAtual);

                // Needs LeitorAtual, which VerificarLeitor sets above. A direction-0 reader with
                // Complemento 35 or 255 gets a text message sent with command 104 and then waits
                // in AguardarComando, with ConfigurarEntradasTeclado queued next, instead of
                // requesting authorization now.
                if (innerAtual.AcessoAtual.LeitorAtual.Direcao == 0 &&
                                 (innerAtual.AcessoAtual.Complemento == 35 ||
                                  innerAtual.AcessoAtual.Complemento == 255))
                {

                    innerAtual.AguardaEnvioComando = DateTime.Now;
                    innerAtual.ProximoEstado = Estados.ConfigurarEntradasTeclado.getInstance();
                    innerAtual.EstadoAtual = Estados.AguardarComando.getInstance();

                    byte cmd = 104;
                    byte[] dados = innerAtual.EstadoAtual.MontarMensagemPadrao("Entrada   ou         Saida!", false);
                    comunicacao.EnviarDados(innerAtual.IP, cmd, dados, (byte)0);

                }
                else
                {
                    // The timestamp is taken before RequisitarAcesso, which may replace
                    // AguardaLiberacao with ConfigurarEntradas when the card has no numeric value.
                    innerAtual.AguardaRespostaSenior = DateTime.Now;
                    innerAtual.EstadoAtual = Estados.AguardaLiberacao.getInstance();
                    RequisitarAcesso(innerAtual);
                }


                innerAtual.Bilhetes.Remove(innerAtual.Bilhetes[0]);
            }
            catch (Exception e)
            {
                innerAtual.Bilhetes.Remove(innerAtual.Bilhetes[0]);
                throw e;
            }
        }

        /// <summary>
        /// Every failure, including a missing reader, is logged and then surfaces as the same
        /// generic exception. Origins outside the four cases keep whatever LeitorAtual already
        /// held, and the null check below decides for them.
        /// </summary>
        public void VerificarLeitor(AbstractInner innerAtual)
        {
            try
            {

                switch ((Origem)innerAtual.AcessoAtual.Origem)
                {
                    case Origem.LEITOR1:
                        innerAtual.AcessoAtual.LeitorAtual = innerAtual.Leitor1;
                        break;
                    case Origem.LEITOR2:
                        innerAtual.AcessoAtual.LeitorAtual = innerAtual.Leitor2;
                        break;
                    case Origem.SENSOR_BIO:
                        // With exactly one biometric reader, that reader is used. With two or
                        // more, only the first two are compared: Complemento 37 picks the lower
                        // ReaderId and any other value the higher, so ReaderIds 3 and 5 give 3 or
                        // 5. With none, bio[0] throws and the catch reports it.
                        List<DispositivoLeitor> bio = innerAtual.Leitores.FindAll(a => a.Tecnologia == (byte)TecnologiaLeitor.Biometria);
                        if (bio.Count == 1)
                        {
                            innerAtual.AcessoAtual.LeitorAtual = bio[0];
                        }
                        else if (innerAtual.AcessoAtual.Complemento == 37)
                        {
                            innerAtual.AcessoAtual.LeitorAtual = bio[0].ReaderId > bio[1].ReaderId ? bio[1] : bio[0];
                        }
                        else
                        {
                            innerAtual.AcessoAtual.LeitorAtual = bio[0].ReaderId > bio[1].ReaderId ? bio[0] : bio[1];
                        }
                        break;
                    case Origem.TECLADO:
                        innerAtual.AcessoAtual.LeitorAtual = innerAtual.Leitores.Find(a => a.Tecnologia == (byte)TecnologiaLeitor.Teclado);
                        break;
                }

                if (innerAtual.AcessoAtual.LeitorAtual == null)
                {
                    Notificacao not = new Notificacao(innerAtual.Dispositivo, "O Leitor " + ((Origem)innerAtual.AcessoAtual.Origem).ToString() + " não está cadastrado corretamente");
                    NotificacaoDAO.getInstance().Adicionar(not);
                    throw new Exception("Verifique o manual e cadastre os leitores do dispositivo " + innerAtual.Descricao + " Corretamente");
                }
            }
            catch (Exception e)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, e.Message + " Leitor não cadastrado no Ronda Acesso o sistema não Equipamento não funcionará corretamente");
                throw new Exception("Verifique o manual e cadastre os leitores do dispositivo " + innerAtual.Descricao + " Corretamente");
            }


        }


        private String MontarCartaoConformePadrao(AbstractInner innerAtual)
        {

            if (innerAtual.PadraoCartao == (int)PadraoCartao.LIVRE)
            {
                return CartaoPadraoLivre(innerAtual);

            }
            else
            {
                return CartaoPadraoBrimeno(innerAtual);
            }
        }

        /// <summary>
        /// For biometric or auxiliary-input origins with a card of at least 14 characters, returns
        /// the character at index 13 followed by indexes 4 to 7; for example, ABCDEFGHIJKLMN gives
        /// NEFGH. A shorter card gives an empty string, and every other origin keeps the card as
        /// read.
        /// </summary>
        private String CartaoPadraoBrimeno(AbstractInner innerAtual)
        {
            string cartaoCompleto = "";
            if (innerAtual.AcessoAtual.Origem == (byte)Origem.SENSOR_BIO || innerAtual.AcessoAtual.Origem == (byte)Origem.ENTRADA_AUXILIAR)
            {
                if (innerAtual.Bilhetes[0].Cartao.Length >= 14)
                {
                    cartaoCompleto = innerAtual.Bilhetes[0].Cartao.ToString().Substring(13, 1);
                    cartaoCompleto += innerAtual.Bilhetes[0].Cartao.ToString().Substring(4, 4);
                }
            }
            else
            {
                cartaoCompleto = innerAtual.Bilhetes[0].Cartao.ToString();
            }
            return cartaoCompleto;
        }

        /// <summary>
        /// When Cartao_Especial is 1, the card is returned as read. Otherwise it is cut to its
        /// first Configuracao.QtdDigitosCartao characters, unless the card is no longer than that
        /// or the origin is 12. For example, 8 digits and 1234567890 give 12345678.
        /// </summary>
        private String CartaoPadraoLivre(AbstractInner innerAtual)
        {

            String CartaoEnviar = "";


            if (innerAtual.Cartao_Especial == 1)
            {
                return innerAtual.Bilhetes[0].Cartao;

            }
            else
            {

                if (innerAtual.Configuracao.QtdDigitosCartao < innerAtual.Bilhetes[0].Cartao.Length && innerAtual.AcessoAtual.Origem != 12)
                {
                    for (int i = 0; i < innerAtual.Configuracao.QtdDigitosCartao; i++)
                    {

                        CartaoEnviar += Convert.ToString(Convert.ToChar(innerAtual.Bilhetes[0].Cartao[i]));

                    }
                }
                else
                {
                    for (int i = 0; i < innerAtual.Bilhetes[0].Cartao.Length; i++)
                    {

                        CartaoEnviar += Convert.ToString(Convert.ToChar(innerAtual.Bilhetes[0].Cartao[i]));

                    }
                }

                return CartaoEnviar;
            }

        }


        /// <summary>
        /// Applies only to WiegandSemSeparador on firmware whose VersaoAlta is below 4. A card
        /// longer than five characters loses the character at index 4, so 123456789 becomes
        /// 12346789; shorter cards stay as they are.
        /// </summary>
        public void VerificaWiegandFacilityCode(AbstractInner innerAtual)
        {
            if ((innerAtual.FormatoCartao == FormatoCartao.WiegandSemSeparador) && innerAtual.Firmware.VersaoAlta < 4)
            {

                if (innerAtual.AcessoAtual.Cartao.Length > 5)
                {
                    innerAtual.AcessoAtual.Cartao = innerAtual.AcessoAtual.Cartao.Remove(4, 1);
                }
            }
        }

        public void RequisitarAcesso(AbstractInner innerAtual)
        {
            // A card whose numeric value is 0 is never passed to the external request; the device
            // goes to ConfigurarEntradas instead of waiting for a reply.
            if (Utils.RetornaNumeroLong(innerAtual.AcessoAtual.Cartao) != 0L)
            {

                Senior.getInstance().RequisitarAcesso(innerAtual);
            }
            else
            {
                innerAtual.EstadoAtual = Estados.ConfigurarEntradas.getInstance();
            }

        }



    }
}
