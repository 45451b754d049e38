/*
 * Carries one template send: a device number, person and card strings, an update flag, a biometric
 * technology byte and the list of template byte arrays, which the constructor starts empty so Add
 * works without a null check.
 */
using System;
using System.Collections.Generic;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class TemplateEnvio
    {
        List<Byte[]> _Templates;

        public TemplateEnvio()
        {
            Templates = new List<byte[]>();
        }
      
        public Int32 dispositivo { get; set; }
        public String Pessoa { get; set; }   

        public String Cartao { get; set; }

        public Boolean Update { get; set; }
        /// <summary>
        /// Lista com os Templates a serem enviados.
        /// 
        /// </summary>
        public List<Byte[]> Templates 
        {
           get { return _Templates; }
           set { _Templates = value; }
        }

        public Byte TecnologiaBio { get; set; }
    }
}
