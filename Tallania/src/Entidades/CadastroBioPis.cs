/*
 * Holds a PIS string, a technology byte and a list of Biometria. The list starts empty, so
 * Biometria is non-null on a new instance until a setter assigns something else.
 */
using System;
using System.Collections.Generic;

namespace Tallania.Entidades
{
    public class CadastroBioPis
    {
        private String pis;
        private List<Biometria> biometria = new List<Biometria>();
        private Byte tecnologiaBio;
        public String Pis
        {
            get { return pis; }
            set { pis = value; }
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

        public CadastroBioPis()
        {
        }
    }
}
