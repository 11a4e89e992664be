/*
 * Enumerates vehicle types by fixed codes, each with its display text in a Description attribute.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoVeiculo
    {
        /// <summary>
        /// Codes start at 1, so default(TipoVeiculo) is 0 and matches no named member; check a cast
        /// value with Enum.IsDefined before trusting it.
        /// </summary>
        [Description("Bicicleta")]         Bicicleta   = 1, // Bicicleta
        [Description("Ciclomotor")]        CicloMotor   = 2, // Ciclomotor
        [Description("Motoneta")]        Motoneta    = 3, // Motoneta
        [Description("Motocicleta")]       Motocicleta  = 4, // Motocicleta
        [Description("Triciclo")]        Triciclo   = 5, // Triciclo
        /// <summary>
        /// The Description texts keep accents such as ó and ô, so code that matches them as strings
        /// must use the same characters.
        /// </summary>
        [Description("Automóvel")]       Automovel    =  6, // Automóvel
        [Description("Micro ônibus")]        MicroOnibus    = 7, // Micro ônibus
        [Description("Ônibus")]        Onibus    = 8, // Ônibus
        [Description("Bonde")]        Bonde    = 9, // Bonde
        [Description("Reboque")]        Reboque    = 10, // Reboque
        [Description("Semi-Reboque")]        SemiReboque    = 11, // Semi-Reboque
        [Description("Charrete")]        Charrete    = 12, // Charrete
        [Description("Camionete")]         Camionete   = 13, // Camionete
        [Description("Caminhão")]         Caminhao   = 14, // Caminhão
        [Description("Carroça")]        Carroca    = 15, // Carroça
        [Description("Carro de mão")]        CarroMao    = 16, // Carro de mão
        [Description("Caminhão trator")]        CaminhaoTrator    = 17, // Caminhão trator
        [Description("Trator de rodas")]        TratorRodas    = 18, // Trator de rodas
        [Description("Trator de esteiras")]        TratorEsteiras    = 19, // Trator de esteiras
        [Description("Trator misto")]        TratorMisto    = 20, // Trator misto
        [Description("Quadriciclo")]        Quadriciclo    = 21, // Quadriciclo
        [Description("Chassi / Plataforma")]        ChassiPlataforma    = 22, // Chassi / Plataforma
        [Description("Caminhonete")]        Caminhonete    = 23, // Caminhonete
        /// <summary>
        /// No member has the value 24, so casting 24 gives an unnamed value and Enum.IsDefined
        /// returns false; the codes go from Caminhonete at 23 straight to Utilitario at 25.
        /// </summary>
        [Description("Utilitario")]        Utilitario    = 25, // Utilitario
        [Description("Motor-Casa")]        MotorCasa    = 26, // Motor-Casa
    }
}
