/*
 * Holds one person's biometric registration: the person text, the card number, a technology byte
 * and a list of biometric records. All four are plain properties with no checks.
 */
using System;
using System.Collections.Generic;

namespace Tallania.Entidades
{
    public class CadastroBio
    {

        private String pessoa;
        private Int64 cartao;
        private Byte tecnologiaBio;
        /// <summary>
        /// The list starts empty, so callers can add to it directly unless the setter has replaced
        /// it with null.
        /// </summary>
        private List<Biometria> biometria = new List<Biometria>();

        public String Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        public Int64 Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        public Byte TecnologiaBio
        {
            get { return tecnologiaBio; }
            set { tecnologiaBio = value; }
        }

        public List<Biometria> Biometria
        {
            get { return biometria; }
            set { biometria = value; }
        }
    }
}
