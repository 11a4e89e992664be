using MelbeTro.Domain.DTO.Validations;

namespace MelbeTro.Domain.DTO.Reports
{
}
