using System;

namespace Tallania.Entidades
{
    public class BytesTemplatesCadastros
    {

        /// <summary>
        /// Tamanho da Biometria a ser gravada.
        /// </summary>
        private Byte[] tamanhotemplate;
        
        /// <summary>
        ///  Biometria a ser gravada.
        /// </summary>
        private Byte[] template;

        /// <summary>
        /// The size and the template bytes are kept as separate raw arrays; nothing here checks
        /// that they agree.
        /// </summary>
        public Byte[] Tamanhotemplate
        {
            get { return tamanhotemplate; }
            set { tamanhotemplate = value; }
        }

        public Byte[] Template
        {
            get { return template; }
            set { template = value; }
        }
        

    }
}
