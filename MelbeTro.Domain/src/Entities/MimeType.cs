/*
 * Maps one MIME type string to a file extension and lists the TipoAnexo entries that use it; both
 * strings have private setters and the constructor is protected.
 */
namespace MelbeTro.Domain.Entities;

using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Enuns;

[DataContract]
public class MimeType
{
    [DataMember]
    public long tpm_id { get; set; }
    [DataMember]
    public string tpm_mimetype { get; private set; } = default!;
    [DataMember]
    public string tpm_extensao { get; private set; } = default!;

    public virtual ICollection<TipoAnexo> TipoAnexo { get; set; } = default!;

    protected MimeType() { }
}
