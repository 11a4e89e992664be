
namespace MelbeTro.Domain.DTO.Reports
{
}
