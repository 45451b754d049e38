/*
 * Applies a device-list update. FormarRetorno, under a static lock, copies the received fields
 * onto a new instance and queues ExecutarThread on the thread pool. The worker reads a leading
 * flag byte from a copy of Conteudo. Flag 2 carries device codes to remove, passed to
 * Driver.RaiseExcluirDispositivosM05_33; any other value carries full device records. For full
 * records, CarregarDispositivos loops over a count: tratarDispositivo reads each record's common
 * header, and a Dispositivo chosen by category reads the rest. Manager devices form the top-level
 * list, other devices nest under their manager, and the tree goes to
 * Driver.RaiseM05_33AtualizarInserirDispositivos.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Tallania.Entidades;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public class M05_33AtualizaListaDispositivo : MsgRespostaSenior
    {
        public M05_33AtualizaListaDispositivo()
        {
            this.RespondeMensagemRecebida = true;
        }

        #region Propriedades
        /// <summary>
        /// These four properties hold the header of the device record currently being read; each
        /// pass of the CarregarDispositivos loop overwrites them.
        /// </summary>
        public int Codigo { get; set; }
        public int CodigoGerenciador { get; set; }
        public string Descricao { get; set; }
        public Utils.CategoriaDispositivo Categoria { get; set; }

        /// <summary>
        /// Static, so every instance shares it and only one FormarRetorno at a time copies fields
        /// and queues work; the worker itself runs outside the lock.
        /// </summary>
        private static readonly object balanceLock = new object();
        #endregion

        /// <summary>
        /// Top-level manager devices, each carrying its children in DispositivoFilho; filled on the
        /// copy passed as obj.
        /// </summary>
        List<DispositivoGerenciador> dispositivos = new List<DispositivoGerenciador>();

        private void CarregarDispositivos(ref byte[] array, M05_33AtualizaListaDispositivo obj)
        {
            try
            {
                // Record count as a 2-byte Int16; a value of 0 or less leaves the list empty.
                short qtdDispositivos = System.BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);

                for (int i = 0; i < qtdDispositivos; i++)
                {
                    // Reads the common header into obj first, so the category is known before
                    // choosing the Dispositivo that reads the rest of the record.
                    tratarDispositivo(ref array, obj);

                    // PreencherCabecalho receives obj, which now holds this record's header;
                    // TratarDispositivo then reads the category-specific part from the same array.
                    Dispositivo disp = Utils.GetDispositivo()[obj.Categoria];
                    disp.PreencherCabecalho(obj, ref array);
                    disp.TratarDispositivo(ref array);

                    if (disp.Categoria == Utils.CategoriaDispositivo.DispositivoGerenciador)
                    {
                        // A manager whose DeveciId is already listed is removed and the new one
                        // added, so the last record wins and moves to the end; children attached
                        // to the earlier entry go with it.
                        if (obj.dispositivos.Find(a => a.DeveciId == disp.DeveciId) == null)
                        {
                            obj.dispositivos.Add((DispositivoGerenciador)disp);
                        }
                        else
                        {
                            obj.dispositivos.Remove(obj.dispositivos.Find(a => a.DeveciId == disp.DeveciId));
                            obj.dispositivos.Add((DispositivoGerenciador)disp);
                        }
                    }
                    else
                    {
                        // A non-manager is attached only when a manager whose DeveciId equals its
                        // CodigoGerenciador is already listed, so managers must come before their
                        // children in the message; otherwise the record is read and dropped.
                        if (obj.dispositivos.Find(a => a.DeveciId == disp.CodigoGerenciador) != null)
                        {
                            // Same replace rule as for managers: a child with the same DeveciId
                            // under that manager is removed before the new one is added.
                            if (obj.dispositivos.Find(a => a.DeveciId == disp.CodigoGerenciador).DispositivoFilho.Find(b => b.DeveciId == disp.DeveciId) == null)
                            {
                                obj.dispositivos.Find(a => a.DeveciId == disp.CodigoGerenciador).DispositivoFilho.Add(disp);
                            }
                            else
                            {
                                obj.dispositivos.Find(a => a.DeveciId == disp.CodigoGerenciador).DispositivoFilho.Remove(obj.dispositivos.Find(a => a.DeveciId == disp.CodigoGerenciador).DispositivoFilho.Find(b => b.DeveciId == disp.DeveciId));
                                obj.dispositivos.Find(a => a.DeveciId == disp.CodigoGerenciador).DispositivoFilho.Add(disp);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged here and rethrown, so ExecutarThread logs the same failure a second time
                // along with the message text.
                LOGManager.GetInstance().GravaLogException(new Exception("ERRO M05_33AtualizaListaDispositivo - Carregar dispositivo" + ex.Message));
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// método para tratar o dispositivo
        /// </summary>
        /// <param name="array"></param>
        /// <param name="obj"></param>
        private void tratarDispositivo(ref byte[] array, M05_33AtualizaListaDispositivo obj)
        {
            obj.Codigo = System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            obj.CodigoGerenciador = System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);

            // One length byte, so a description holds at most 255 bytes; a 5-byte description
            // gives a common header of 4 + 4 + 1 + 5 + 1 = 15 bytes.
            int tamanhoDescricao = DeslocaArrayBytesNumeros(ref array, 1)[0];

            obj.Descricao = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamanhoDescricao));

            // The category byte is cast straight to the enum and later used as the key into
            // Utils.GetDispositivo().
            obj.Categoria = (Utils.CategoriaDispositivo)DeslocaArrayBytesNumeros(ref array, 1)[0];
        }

        /// <summary>
        /// método que cria uma thread pelo o Qeue, para executar os métodos que necessitar retorno
        /// e chama o método (ExecutarThread) para tratar os dados obtidos pela mensagem de requisição e envia a resposta para o aplicativo
        /// </summary>
        public override void FormarRetorno()
        {
            try
            {

                //Comando para a formação da entidade a qual será tratada
                
                M05_33AtualizaListaDispositivo obj = new M05_33AtualizaListaDispositivo();
                lock (balanceLock)
                {
                    obj.Conteudo = Conteudo;
                    obj.Numero = Numero;
                    obj.BufferOriginal = BufferOriginal;
                    obj.TamanhoCabecalho = TamanhoCabecalho;
                    obj.Mensagem = Mensagem;
                    obj.TamanhoMensagem = TamanhoMensagem;

                    ThreadPool.QueueUserWorkItem(new WaitCallback(ExecutarThread), obj);

                }
                

            }
            catch (System.Exception e)
            {
                throw e;
            }
        }//fim metodo FormarRetorno

        /// <summary>
        /// método para tratar os dados recebidos pela mensagem de requisição
        /// </summary>
        /// <param name="o">objeto do tipo M05_33AtualizaListaDispositivo com os dados recebidos</param>
        private void ExecutarThread(object o)
        {
            // Cast before the try so the catch can put obj.Mensagem in the log line.
            M05_33AtualizaListaDispositivo obj = (M05_33AtualizaListaDispositivo)o;
            try
            {
                Thread.Sleep(1);
                
                
                byte numero_msg = obj.Numero;
                byte[] novo_conteudo = new byte[obj.Conteudo.Length];
                
                System.Array.Copy(obj.Conteudo, novo_conteudo, obj.Conteudo.Length);


                dispositivos = new List<DispositivoGerenciador>();
                //Este campo indica se a entidade COMPLETA foi enviada ou só enviou os dispositivos para remoção.
                //Caso seja enivada a lista completa o campo deve apresentar o valor 1 caso seja enviado somente a lista dos dispositivos para remoção o campo deve apresentar o valor2.
                if (DeslocaArrayBytes(ref novo_conteudo, 1)[0] == 2)
                {
                    List<int> codigosDispositivosASeremRemovidos = new List<int>();
                    // Removal list: a 2-byte count, then one 4-byte code each, so 3 codes take 1 +
                    // 2 + 12 = 15 content bytes counting the flag.
                    short  qtdDispositivos = System.BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref novo_conteudo, 2), 0);
                    for (int i = 0; i < qtdDispositivos; i++)
                    {
                        codigosDispositivosASeremRemovidos.Add(System.BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref novo_conteudo, 4), 0));
                        Thread.Sleep(1);
                    }

                    Driver.RaiseExcluirDispositivosM05_33(numero_msg, codigosDispositivosASeremRemovidos);
                }
                else
                {
                    // Reached for flag 1 and for every other value except 2.
                    CarregarDispositivos(ref novo_conteudo, obj);
                    Driver.RaiseM05_33AtualizarInserirDispositivos(numero_msg, obj.dispositivos);
                }
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("M05_33AtualizaListaDispositivo - Formar retorno: " + obj.Mensagem.ToString() + " -> " + e.Message));
                
            }
            finally
            {
                
            }
        }//fim metodo

        
    }//fim classe
}//fim namespace
