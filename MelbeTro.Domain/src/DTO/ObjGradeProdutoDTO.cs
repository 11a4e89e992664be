/*
 * Wraps a list of GradeProdutoDTO. The list isn't created here, so it stays null until assigned.
 */
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO
{
    public class ObjGradeProdutoDTO
    {
        public List<GradeProdutoDTO> grades { get; set; }        
    }
}
