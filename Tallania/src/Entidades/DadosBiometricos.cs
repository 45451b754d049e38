/*
 * Groups biometric person records under one device code; PessoasBio stays null until it is
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace Tallania.Entidades
{
    public class DadosBiometricos
    {
        Int32 dispositivo;
        public Int32 Dispositivo
        {
            get { return dispositivo; }
            set
            {
                dispositivo = value;
            }
        }
        List<PessoasCartaoBio> pessoasBio;
        public List<PessoasCartaoBio> PessoasBio
        {
            get { return pessoasBio; }
            set { pessoasBio = value; }
        }
    }
}
