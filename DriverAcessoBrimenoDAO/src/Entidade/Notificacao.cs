/*
 * Holds one access notification from a device and turns its numeric Retorno code into display text
 * through a lookup table built lazily for each instance.
 */
using System;
using System.Collections.Generic;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class Notificacao
    {
        public Notificacao() { }
        /// <summary>
        /// Sets only the device and the description, blanks the card, reader, return code and
        /// direction, and stamps the current time.
        /// </summary>
        public Notificacao(int dispositivo, String descricao)
        {
            CodigoDispositivo = dispositivo;
            Conteudo = descricao;
            Cartao = "";
            LeitorID = 0;
            Retorno = 0;
            Direcao = "";
            DataNotificacao = DateTime.Now;
        }
        public int Codigo { get; set; }

        public int CodigoDispositivo { get; set; }

        public DateTime DataNotificacao { get; set; }

        public String Conteudo { get; set; }

        public String Cartao { get; set; }

        public int Retorno { get; set; }

        public int LeitorID { get; set; }

        public String Direcao { get; set; }

        /// <summary>
        /// Table from code to text for this instance. It stays empty until the first ExibirRetorno
        /// call fills it.
        /// </summary>
        private IDictionary<int, String> retornos = new Dictionary<int, String>();

        /// <summary>
        /// Fills the table on first use, then returns the text for Retorno. Any code missing from
        /// the table makes the lookup throw, and the catch answers "Cartão não cadastrado", the
        /// same text as code 17. For example, Retorno 1 gives "Acesso Permitido", 0 gives an empty
        /// string, and 11 falls back to "Cartão não cadastrado".
        /// </summary>
        public String ExibirRetorno()
        {
            try
            {
                if (retornos.Count == 0)
                {
                    CarregarRetorno();
                }

                return retornos[Retorno];
            }
            catch
            {
                return "Cartão não cadastrado";
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so this may run only once per instance, which
        /// the Count check in ExibirRetorno ensures. The codes are not contiguous.
        /// </summary>
        private void CarregarRetorno()
        {
            retornos.Add(0, "");
            retornos.Add(1, "Acesso Permitido");
            retornos.Add(2, "Neg. por local");
            retornos.Add(3, "Neg. situação");
            retornos.Add(4, "Neg. por validade");
            retornos.Add(5, "Neg. por nível");
            retornos.Add(6, "Neg. por afastamento");
            retornos.Add(7, "Neg. por crédito");
            retornos.Add(8, "Neg. por horário");
            retornos.Add(9, "Desistência de acesso");
            retornos.Add(10, "Liberado incondicional");
            retornos.Add(12, "Neg. horário da permissão");
            retornos.Add(13, "Neg. tipo Pessoa");
            retornos.Add(15, "Burla catraca");
            retornos.Add(17, "Cartão não cadastrado");
            retornos.Add(22, "Saida negada");
            retornos.Add(24, "Neg. intervalo almoço");
            retornos.Add(25, "Bloq. por falta");
            retornos.Add(32, "Neg. interjornada");
            retornos.Add(34, "Liberado por autorizador");
            retornos.Add(35, "Acesso autorizado");
            retornos.Add(36, "Neg. acompanhante.");
            retornos.Add(37, "Autorizador incorreto");
            retornos.Add(38, "Aguarda avaliação");
            retornos.Add(40, "Senha inválida");
            retornos.Add(48, "Desistência por revista");
            retornos.Add(47, "Permitido com revista");
            retornos.Add(44, "Neg. permanência mínima");
            retornos.Add(45, "Neg. antidupla");
            retornos.Add(46, "Neg. faixa de crédito");
            retornos.Add(51, "Filial bloqueada");
            retornos.Add(52, "Identificador bloqueado");
            retornos.Add(53, "Cartão inválido");
            retornos.Add(152, "Leitor Incorreto");
            retornos.Add(153, "Aguardando Senha");
        }
    }
}
