using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Services;
using System.Windows;

namespace Brarito.FMA
{
    public partial class App : Application
    {
    }
}
