/*
 * Record that ties an application value, a device string and a number to a location, together with
 * pre-sale and conditional counters. The constructor receives the application as the
 * MelbeTro.Domain.Enuns.AplicativosNew enum and stores its int value. None of the setters validate
 * their input. Unlike most entities here, it does not derive from EntidadeSincro.
 */
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
     public class AplicativosNew
     {
        [DataMember]
         public int apl_id { get; set; }
        [DataMember]
         public long loc_id { get; private set; }
        [DataMember]
         public int apl_aplicativo { get; private set; }
        [DataMember]
         public string apl_dispositivo { get; private set; }
        [DataMember]
         public int apl_numero { get; private set; }
        [DataMember]
         public int apl_nroprevenda { get; private set; }
         /// <summary>
         /// Unlike its siblings, this property has no [DataMember] while the class is a
         /// [DataContract], so data contract serialization leaves this counter out.
         /// </summary>
         public int apl_nrocondicional { get; private set; }

         protected AplicativosNew()
         {
             
         }

         /// <summary>
         /// The enum has the same name as this class, so it is fully qualified. Both counters
         /// default to 0 when omitted.
         /// </summary>
         public AplicativosNew(long codigoLocal, MelbeTro.Domain.Enuns.AplicativosNew aplicativo, string dispositivo,int numero, int nroUltimoPreVenda = 0, int nroUltimaCondicional = 0)
         {
             SetLoc_id(codigoLocal);
             SetApl_aplicativo((int)aplicativo);
             SetApl_dispositivo(dispositivo);
             SetApl_numero(numero);
             SetApl_NroPreVenda(nroUltimoPreVenda);
             SetApl_NroCondicional(nroUltimaCondicional);
         }

         public void SetApl_NroPreVenda(int nroPreVenda)
         {
             this.apl_nroprevenda = nroPreVenda;
         }
         public void SetApl_NroCondicional(int nroCondicional)
         {
             this.apl_nrocondicional = nroCondicional;
         }
         public void SetLoc_id(long codigoLocal)
         {
             this.loc_id = codigoLocal;
         }
         public void SetApl_aplicativo(int app)
         {
             this.apl_aplicativo = app;
         }
         public void SetApl_dispositivo(string dispositivo)
         {
             this.apl_dispositivo = dispositivo;
         }
         public void SetApl_numero(int numero)
         {
             this.apl_numero = numero;
         }
     }
}
