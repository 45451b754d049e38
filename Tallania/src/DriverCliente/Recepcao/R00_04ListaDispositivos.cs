/*
 * Parses a device list reply on a thread-pool thread and hands the result to the driver.
 * FormarRetorno copies the received message fields into a new instance and queues ExecutarThread
 * with it. Parsing then works on a private copy of Conteudo and stores everything on that
 * instance, not on this one. The payload is read in a fixed order: biometric technologies
 * (one-byte count), devices (two-byte count), then acionamentos (one-byte count), with each read
 * taking the next bytes from the shared array. Manager devices go into ListaDispositivos, and
 * every other device is attached to the manager whose DeveciId matches its CodigoGerenciador.
 */
using System; 
using Tallania.Entidades;
using System.Threading; 
using System.Collections.Generic;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class R00_04ListaDispositivos : MsgRespostaSenior
    {

        /// <summary>
        /// Codigo, CodigoGerenciador, Descricao and Categoria hold the header of the device being
        /// parsed; tratarDispositivo overwrites them for each device, and obj is then passed to
        /// PreencherCabecalho.
        /// </summary>
        public Int32 Codigo { get; set; }
        public Int32 CodigoGerenciador { get; set; }
        public String Descricao { get; set; }
        public Utils.CategoriaDispositivo Categoria { get; set; }
      

        private List<DispositivoGerenciador> ListaDispositivos;
        private List<TecnologiaBioDispositivo> ListatecnologiasBio;
        
        private void CarregarTecnologias(ref Byte[] array, R00_04ListaDispositivos obj)
        {
            // Indica o tamanho da lista de tecnologias.
            int qtdTecnologaBio = DeslocaArrayBytesNumeros(ref array, 1)[0];

            for (int i = 0; i < qtdTecnologaBio; i++)
            {
                obj.ListatecnologiasBio.Add(new TecnologiaBioDispositivo(ref array));
            }
        }

        /// <summary>
        /// Metodo prepara o objeto do tipo dispositivo.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="obj">Objeto com dados do dispositivo.</param>
        private void CarregarDispositivos(ref Byte[] array, R00_04ListaDispositivos obj)
        {
            // Indica a quantidade de dispositivos que estão contidos no array.
            int qtdeDispositivos = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            // The count is a signed 16-bit value; a negative count or one above the number of
            // bytes left is rejected before the loop.
            if (qtdeDispositivos < 0 || qtdeDispositivos > array.Length)
                throw new ArgumentOutOfRangeException("array", "Quantidade de dispositivos inválida: " + qtdeDispositivos);

            // Each device is read as a common header by tratarDispositivo; then the object chosen
            // by its category fills its header from obj and reads its own fields from the array.
            for (int posicao = 0; posicao < qtdeDispositivos; posicao++)
            {
                //Preenche o codigo e descrição do gerenciador
                tratarDispositivo(ref array, obj);

                // Cria um objeto de acordo com a categoria de dispositivo.
                Dispositivo dispositivo = Utils.GetDispositivo()[obj.Categoria];
                //preenche os campos do item dispositivo
                dispositivo.PreencherCabecalho(obj, ref array);
                //Preenche o objeto do tipo dispositivo.
                dispositivo.TratarDispositivo(ref array);

                 //Se o dispositivo for gerenciador adiciona na lista de de dispositivos gerenciadores                   
                if (dispositivo.Categoria == Utils.CategoriaDispositivo.DispositivoGerenciador)
                {
                    // Children are attached in the else branch, so a manager must appear in the
                    // stream before its children. A child whose CodigoGerenciador matches no
                    // listed manager makes Find return null, and the resulting exception ends the
                    // parse; ExecutarThread logs it and raises no event.
                    obj.ListaDispositivos.Add((DispositivoGerenciador)dispositivo);
                }                    
                else
                {
                    // Percorre a lista que contem os gerenciadoresi
                    obj.ListaDispositivos.Find(a => a.DeveciId == dispositivo.CodigoGerenciador).
                        DispositivoFilho.Add(dispositivo);
                }
                Thread.Sleep(2);
            }
        }

        private void tratarDispositivo(ref Byte[] array, R00_04ListaDispositivos obj)
        {
            // Device header layout: a 4-byte code, a 4-byte manager code, one length byte and that
            // many description bytes, then one category byte. For example, a length byte of 5
            // consumes the next 5 bytes as the description.
            obj.Codigo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            obj.CodigoGerenciador = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            // Quantidade de caracter para a descrição.
            int qtdCaracterDescricao = DeslocaArrayBytesNumeros(ref array, 1)[0];

            // Descrição do dispositivo.
            obj.Descricao = System.Text.Encoding.Default.GetString(
                DeslocaArrayBytes(ref array, qtdCaracterDescricao));
            obj.Categoria = (Utils.CategoriaDispositivo)DeslocaArrayBytesNumeros(ref array, 1)[0];
        }


        public override void FormarRetorno()
        {
            // Tratar com threads
            try
            {
                // The worker gets its own instance carrying the message fields, and all parsed
                // results are stored on that instance.
                R00_04ListaDispositivos r = new R00_04ListaDispositivos();
                r.Conteudo = Conteudo;
                r.Numero = Numero;
                r.BufferOriginal = this.BufferOriginal;
                r.TamanhoCabecalho = TamanhoCabecalho;
                r.Mensagem = Mensagem;
                r.TamanhoMensagem = TamanhoMensagem;
                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), r);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ExecutarThread(Object o)
        {
            try
            {
                Thread.Sleep(1);
                R00_04ListaDispositivos obj = (R00_04ListaDispositivos)o;
                
                Byte numero = obj.Numero;
                // Parsing consumes a copy, so obj.Conteudo itself stays as received.
                Byte[] array = new Byte[obj.Conteudo.Length];
                Array.Copy(obj.Conteudo, array, obj.Conteudo.Length);

                // Inicio da criação do objeto manipulado em memoria.
                obj.ListaDispositivos = new List<DispositivoGerenciador>();
                obj.ListatecnologiasBio = new List<TecnologiaBioDispositivo>();

                // Carregar tecnologias bio.
                CarregarTecnologias(ref array, obj);
                // Carregar dispositivos.
                CarregarDispositivos(ref array, obj);
                // Carregar Acionamentos.
                CarregarAcionamentos(ref array, obj);

                // Passar adiante informações a serem utilizadas (Eventos).
                Driver.RaiseR00_04InserirDispositivos(numero, obj.ListatecnologiasBio,
                    obj.ListaDispositivos, obj.listaAcionamento);                                
            }
            catch (Exception e)
            {
                // A failure while reading technologies or devices is logged here, and the event is
                // not raised.
                LOGManager.GetInstance().GravaLogException(new Exception("R00_04ListaDispositivos -> " + e.Message));
            }                          
        }


        /// <summary>
        /// This list is created for each instance, so the worker instance r starts with an empty
        /// list.
        /// </summary>
        private List<Acionamento> listaAcionamento = new List<Acionamento>();
        private void CarregarAcionamentos(ref Byte[] array, R00_04ListaDispositivos obj)
        {
            try
            {
                int qtdAcionamentos = Convert.ToInt32(DeslocaArrayBytesNumeros(ref array, 1)[0]);
                for (int i = 0; i < qtdAcionamentos; i++)
                {
                    obj.listaAcionamento.Add(new Acionamento(ref array));
                }
            }
            catch (Exception ex)
            {
                // Errors while reading acionamentos are logged and not rethrown, so the event is
                // still raised with the devices and with any acionamentos read before the failure.
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(
                    new Exception("R00_04ListaDispositivos -> CarregarAcionamentos -> " + ex.Message));
            }
        }
    }
}
