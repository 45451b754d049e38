using System;
using System.Linq;
using static Tallania.LOG.LOGManager;
using DriverAcessoService.Acesso.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Classe de habilitar funcoes
    /// </summary>
    public class EstadoHabilitarFuncoes : AbstractEstados
    {
        /// <summary>
        /// The field is never assigned, so every call to getInstance creates a new object.
        /// </summary>
        private static EstadoHabilitarFuncoes mensagem = null;

        /// <summary>
        /// Metodo de retorno no estado atual
        /// </summary>
        public static EstadoHabilitarFuncoes getInstance()
        {
            return (mensagem == null ? new EstadoHabilitarFuncoes() : mensagem);
        }


        /// <summary>
        /// Metodo responsavel por processar o estado atual
        /// </summary>
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // The next online state is set first, so both the skip path and the error path
                // have a state to move to.
                innerAtual.ProximoEstadoOnline();
                if (innerAtual.Funcao != null && innerAtual.Funcao != "")
                {
                   // Funcao is a comma list of slot indexes from 0 to 9; each listed slot gets the
                   // same configuration byte and the other slots get 0.
                   string[] Acoes = innerAtual.Funcao.Split(',');
                    byte[] dados = new byte[10];

                    for (int i = 0; i < dados.Length; i++)
                    {

                        if (Acoes.ToList().Find(a => a == i.ToString()) != null)
                        {
                            dados[i] = MontarBitABit(innerAtual);
                        }
                        else
                        {
                            dados[i] = 0;
                        }
                    }

                    // Command 128 carries the 10-byte function table.
                    byte CMD = 128;
                    bool result = comunicacao.EnviarDados(innerAtual.IP, CMD, dados, (byte)0);

                    innerAtual.EstadoAtual = AguardarComando.getInstance();
                    ValidarRetorno(result, innerAtual, this);
                }
                else
                {
                    innerAtual.EstadoAtual = innerAtual.ProximoEstado;
                }

            }
            catch (Exception e)
            {
                Log.GravaLogException(e);
                innerAtual.EstadoAtual = innerAtual.ProximoEstado;
            }
        }

        /// <summary>
        /// Metodo responsavel por montar o byte com as configuraçoes bit a bit
        /// </summary>
        /// <param name="innerAtual">coletor atual</param>
        /// <returns>retorna o byte referente as configurações</returns>
        private byte MontarBitABit(AbstractInner innerAtual)
        {
            // Builds a binary string bit by bit, starting with biometrics and card list; for
            // example "10" + "00" + "11" is "100011", which is 35.
            String configuracao = "";
            if (innerAtual.Biometrico)
            {
                configuracao = "1";
            }
            else
            {
                configuracao = "0";
            }


            if (innerAtual.ListaCartoes.Count > 0)
            {
                configuracao += "1";
            }
            else
            {
                configuracao += "0";
            }


            if (innerAtual is Coletor)
            {
                // Only one pair is added, so a Coletor always adds 2 bits here.
                if (((Coletor)innerAtual).AcionarReles != AcionarRele.UmUnicoLeitorLigacaoLeitor1)
                {
                    configuracao += "01";
                }
                else if (((Coletor)innerAtual).AcionarReles != AcionarRele.Nenhum)
                {
                    configuracao += "11";
                }
            }
            else
            {
                configuracao += "00";
            }

            // Both directions ("11") are used when two readers exist or one has direction 0, and
            // only when trigger 1 is set to 1 or 9.
            if (((innerAtual.Leitor1 != null && innerAtual.Leitor2 != null)
                || (innerAtual.Leitor1 != null && innerAtual.Leitor1.Direcao == 0)
                || (innerAtual.Leitor2 != null && innerAtual.Leitor2.Direcao == 0))
                && (innerAtual.Configuracao.Acionamento1 == 1 || innerAtual.Configuracao.Acionamento1 == 9))
            {
                configuracao += "11";


            }
            else
            {
                // Otherwise the direction of Leitor1, or of Leitor2 when it is the only reader,
                // gives "01", "10" or "00"; with no reader this throws, which the catch above
                // treats as skipping the step.
                if ((innerAtual.Leitor1 ?? innerAtual.Leitor2).Direcao == 1)
                {
                    configuracao += "01";
                }
                else if ((innerAtual.Leitor1 ?? innerAtual.Leitor2).Direcao == 2)
                {
                    configuracao += "10";
                }
                else
                {
                    configuracao += "00";
                }
            }


            // A string longer than 8 bits would be truncated by the byte cast.
            return (byte)BinarioParaDecimal(configuracao);
        }
    }
}
