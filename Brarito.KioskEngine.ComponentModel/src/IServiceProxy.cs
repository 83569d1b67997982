/*
 * Contract for reaching an object's properties and methods by name.
 */
namespace Brarito.KioskEngine.ComponentModel
{
  public interface IServiceProxy
  {
    T GetProperty<T>(string name);

    void SetProperty<T>(string name, T value);

    object ExecuteMethod(string name, params object[] parms);
  }
}
