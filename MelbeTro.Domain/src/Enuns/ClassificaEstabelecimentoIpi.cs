namespace MelbeTro.Domain.Enuns
{
    /*
        10 O estabelecimento é industrial:
        IE_ESTAB_INDUSTRIAL = 10 - Transformação IND_TRANSF = 0
        20 O estabelecimento é industrial e equiparado a industrial:
        IE_ESTAB_INDUSTRIAL_EQUIP = 20 - Beneficiamento IND_BENEF = 1
        IE_ESTAB_INDUSTRIAL_EQUIP = 20 - Montagem IND_MONT = 2
        IE_ESTAB_INDUSTRIAL_EQUIP = 20 - Acondicionamento ou empacotamento IND_ACOND = 3
        IE_ESTAB_INDUSTRIAL_EQUIP = 20 - Renovação ou recondicionamento IND_RENOV = 4
        IE_ESTAB_INDUSTRIAL_EQUIP = 20 - Está no IPI por opção IND_EQUIP_OPCAO = 5
        IE_ESTAB_INDUSTRIAL_EQUIP = 20 - Importador que desembaraça mercadoria estrangeira IND_EQUIP_IMPORT = 6
        IE_ESTAB_INDUSTRIAL_EQUIP = 20 - Importador que desembaraça mercadoria estrangeira, equiparada a industrial por previsão expressa em lei, conf. IN SRF nº 296/2003, art. 4º IND_EQUIP_LEI_FED = 7
        IE_ESTAB_INDUSTRIAL_EQUIP = 20 - Equiparado a industrial por estar no campo de incidência do IPI, em face de outro critério segundo legislação específica (RIPI) IND_EQUIP_OUTROS = 8
        30 O estabelecimento é prestador de serviços industriais sujeitos ao IPI: IE_PRESTADOR_SERVICOS = 30 - Outros IND_OUTROS = 9
    */
    public enum ClassificaEstabelecimentoIpi
    {
        /// <summary>
        /// Implicit values run from 0 to 9 and match the IND_ codes listed above, so keep this
        /// order.
        /// </summary>
        IndTransformacao,
        /// <summary>
        /// Values 1 to 8 fall under class 20 in the table; value 0 is class 10.
        /// </summary>
        IndBeneficiamento,
        IndMontagem,
        IndAcondicion,
        IndRenovacao,
        IndEquiparadoOpcao,
        IndEquiparadoImportacao,
        IndEquiparadoLei,
        IndEquiparadoOutros,
        /// <summary>
        /// Value 9 is the only member of class 30.
        /// </summary>
        IndOutros
    }
}
