/*
 * Contract for a service that initialises asynchronously and reports an identifier and the PC
 * name.
 */
using System.Threading.Tasks;

namespace GalnoNia.Native.Interfaces;

public interface IManagementService
{
  Task InitTaskAsync();
  string GetIdentifier();
  string GetPcName();
}
