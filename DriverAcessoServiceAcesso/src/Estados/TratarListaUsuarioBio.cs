/*
 * Collects the user list sent by the biometric module packet by packet and, after the last one,
 * decides what to do with it. Each non-empty packet is appended to Templates.BufferListaUsuario,
 * and RequisicaoBio follows to ask for more. Once NumeroPacote passes NumeroUltimoPacote,
 * UltimoPacote either starts deleting users or loads cards and starts checking their templates. An
 * empty packet ends the listing: the mode returns to NENHUM, ConfigurarEntradas follows and
 * AguardaTemplate is stamped.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Requisicao;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class TratarListaUsuarioBio : AbstractEstados
    {
        #region "Métodos"

        private static TratarListaUsuarioBio tratar;

        public static TratarListaUsuarioBio getInstance()
        {
            if (tratar == null)
            {
                tratar = new TratarListaUsuarioBio();
            }

            return tratar;
        }


        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {



                if (innerAtual.Pacote.Length > 0)
                {

                    Byte[] RetornoUsuarios = new Byte[0];
                    // The buffer grows by concatenation, old bytes first; e.g. 100 stored bytes
                    // and a 40-byte packet give a 140-byte buffer.
                    System.Array.Resize(ref RetornoUsuarios, innerAtual.Templates.BufferListaUsuario.Length + innerAtual.Pacote.Length);

                    System.Array.Copy(innerAtual.Templates.BufferListaUsuario, 0, RetornoUsuarios, 0, innerAtual.Templates.BufferListaUsuario.Length);
                    System.Array.Copy(innerAtual.Pacote, 0, RetornoUsuarios, innerAtual.Templates.BufferListaUsuario.Length, innerAtual.Pacote.Length);

                    innerAtual.Templates.BufferListaUsuario = RetornoUsuarios;

                    // Default next step; UltimoPacote may replace it when this was the last
                    // packet.
                    innerAtual.EstadoAtual = RequisicaoBio.getInstance();

                    if (UltimoPacote(innerAtual))
                    {
                        if (innerAtual.ConfigAutomaticasTemplates == global::DriverAcessoService.Acesso.Estados.Enumeradores.ConfigRecebidas.LISTANDO_TEMPLATES)
                        {
                            innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                        }
                    }                   
                }
                else
                {
                    innerAtual.ConfigAutomaticasTemplates = global::DriverAcessoService.Acesso.Estados.Enumeradores.ConfigRecebidas.NENHUM;
                    innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                    innerAtual.AguardaTemplate = DateTime.Now;
                }
            }               
            catch (Exception ex)
            {

                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        /// <summary>
        /// Returns false and changes nothing until NumeroPacote exceeds NumeroUltimoPacote; e.g.
        /// with NumeroUltimoPacote 3, NumeroPacote 3 returns false and 4 returns true.
        /// </summary>
        private Boolean UltimoPacote(AbstractInner innerAtual)
        {
            if (innerAtual.Templates.NumeroPacote > innerAtual.Templates.NumeroUltimoPacote)
            {

                if (innerAtual.ConfigAutomaticasTemplates == Enumeradores.ConfigRecebidas.EXCLUIR_TODOS_TEMPLATES)
                {
                    // Envia mensagens para excluir todos usuarios.

                    innerAtual.Templates.CarregarCartoesExclusao(innerAtual.Dispositivo, innerAtual.Firmware.VersaoAlta);

                    // Cards to delete are loaded for this device and firmware version. If there
                    // are any, RequisicaoBio runs an ExcluirUsuario request as both current and
                    // next state; otherwise setup resumes at ConfigurarEntradas.
                    if (innerAtual.Templates.CartoesExclusao.Count > 0)
                    {
                        innerAtual.EstadoBio = new Requisicao.ExcluirUsuario();
                        innerAtual.EstadoAtual = RequisicaoBio.getInstance();
                        innerAtual.ProximoEstado = RequisicaoBio.getInstance();

                    }
                    else
                    {
                        innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                        innerAtual.ConfigAutomaticasTemplates = Enumeradores.ConfigRecebidas.NENHUM;
                    }
                }
                else
                {
                    // Revisar templates existentes.

                    if (innerAtual.Firmware.VersaoAlta >= 5)
                    {
                        // Firmware with VersaoAlta 5 and up uses CarregarCartoes, and earlier
                        // firmware uses CarregarCartoesASC.
                        innerAtual.Templates.CarregarCartoes();
                    }
                    else
                    {
                        innerAtual.Templates.CarregarCartoesASC();
                    }

                    if (innerAtual.ConfigAutomaticasTemplates == Enumeradores.ConfigRecebidas.LISTANDO_TEMPLATES)
                    {

                        // While still listing, RemoverExistentes is applied for this device and
                        // bio technology, then the mode drops to NENHUM and AguardaTemplate is
                        // stamped.
                        innerAtual.Templates.RemoverExistentes(innerAtual.Dispositivo, innerAtual.TecnologiaBio);
                        innerAtual.ConfigAutomaticasTemplates = Enumeradores.ConfigRecebidas.NENHUM;
                        innerAtual.AguardaTemplate = DateTime.Now;
                    }


                    // Remaining cards each get a VerificarUsuarioTemplate request; with none left,
                    // setup resumes at ConfigurarEntradas.
                    if (innerAtual.Templates.Cartoes.Count > 0)
                    {
                        innerAtual.EstadoBio = new Requisicao.VerificarUsuarioTemplate();
                        innerAtual.EstadoAtual = RequisicaoBio.getInstance();
                    }
                    else
                    {
                        innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                        innerAtual.ConfigAutomaticasTemplates = Enumeradores.ConfigRecebidas.NENHUM;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
