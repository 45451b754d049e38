using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    /// <summary>
    /// Classe responsável por tratar o template do funcionário para upload e donwload com os dispositivos INNER
    /// </summary>
    public class Template
    {
        /// <summary>
        /// Código do INNER que recebera ou recebeu.
        /// </summary>
        public Int32 Dispositivo{ get; set; }
        
        /// <summary>
        /// Número do crachá do funcionário no Sr_Driver.
        /// </summary>
        public String Cartao { get; set; }

        /// <summary>
        /// dedo 1 do funcioário no Sr_Driver
        /// </summary>
        public String template1 { get; set; }

        /// <summary>
        /// dedo 2 do funcioário no Sr_Driver
        /// </summary>
        public String template2 { get; set; }

        /// <summary>
        /// Verifica se o template em questão ja foi enviado para o dispositivo INNER
        /// </summary>
        public Boolean Enviado { get; set; }

        /// <summary>
        /// recebe o tipo de tecnologia do template.
        /// </summary>
        public Int32 TecnologiaBio { get; set; }

        /// <summary>
        /// The list must hold at least one array, or templates[0] throws
        /// ArgumentOutOfRangeException. Each byte becomes two uppercase hex digits, e.g. {0x0A,
        /// 0xFF} -&gt; "0AFF". With a single template, both fields get the same text.
        /// </summary>
        public void CarregarTemplates(List<Byte[]> templates)
        {
            template1 = BitConverter.ToString(templates[0]).Replace("-", "");
            if (templates.Count > 1)
            {
                template2 = BitConverter.ToString(templates[1]).Replace("-", "");
                return;
            }

            template2 = BitConverter.ToString(templates[0]).Replace("-", "");
        }

        /// <summary>
        /// This produces lowercase hex, e.g. {0x0A, 0xFF} -&gt; "0aff", which differs in case from
        /// the text CarregarTemplates produces.
        /// </summary>
        private String ConverterByteArrayParaString(Byte[] template)
        {
            StringBuilder resultado = new StringBuilder();
            foreach (var item in template)
            {
                resultado.Append(item.ToString("x").PadLeft(2, '0'));
            }
            return resultado.ToString();
        }

    }
}
