/*
 * Checks how Newtonsoft.Json reads kiosk client service replies into model types. Names used by
 * the service must map to the kiosk's own enum values, and each start-screen control must be
 * created as the concrete kind its control type names.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskClientService.Campaign;
using Brarito.Rental.Model.KioskClientService.Inventory;
using Brarito.Rental.Model.Planogram;
using Newtonsoft.Json;
using Xunit;

namespace Brarito.Tests.RentalModel
{
    public class KioskClientServiceJsonTests
    {
        [Fact]
        public void MerchandizingOrdersReadTheServiceOrderTypeNames()
        {
            // Worked mapping: RebalancingExtract becomes RebalanceOut, Fill becomes RebalanceIn
            // and ThinningExtract becomes Thin.
            var orders = JsonConvert.DeserializeObject<List<MerchandizingOrder>>(
                "[{\"KioskId\":7,\"MerchandizingOrderType\":\"RebalancingExtract\",\"TitleId\":11,\"UnitCount\":2}," +
                "{\"MerchandizingOrderType\":\"Fill\",\"TitleId\":12,\"UnitCount\":1}," +
                "{\"MerchandizingOrderType\":\"ThinningExtract\",\"TitleId\":13,\"UnitCount\":3}]");

            Assert.Equal(new[] { MerchandizingOrderType.RebalanceOut, MerchandizingOrderType.RebalanceIn, MerchandizingOrderType.Thin },
                orders.ConvertAll(o => o.MerchandizingOrderType).ToArray());
            Assert.Equal(3, orders[2].UnitCount);
        }

        [Fact]
        public void PlanogramFileTypeIsReadFromTheFileExtension()
        {
            // After the C# and JSON escapes, the path decodes to C:\p\. The FileType text xps is
            // expected to read as Xps_V1, and rtf as TEXT.
            var planograms = JsonConvert.DeserializeObject<List<Planogram>>(
                "[{\"Path\":\"C:\\\\p\\\\\",\"Filename\":\"a_20261012.xps\",\"FileType\":\"xps\"},{\"FileType\":\"rtf\"}]");

            Assert.Equal(FileType.Xps_V1, planograms[0].FileType);
            Assert.Equal(FileType.TEXT, planograms[1].FileType);
        }

        [Fact]
        public void StartScreenControlsAreBuiltByTheirControlType()
        {
            // The first control uses camelCase keys and the second PascalCase, so both casings
            // must bind. A Target of ProductGroupId is expected to read as AssetTarget.Title, and
            // the third control, which has no control type, reads as NotSet.
            var startScreen = JsonConvert.DeserializeObject<KioskStartScreenDetails>(
                "{\"CampaignId\":3,\"Controls\":[{\"controlType\":\"Carousel\",\"maxTitles\":12,\"displayDuration\":5}," +
                "{\"ControlType\":\"StartAsset\",\"ControlId\":9,\"Target\":\"ProductGroupId\",\"TargetValue\":\"77\",\"Order\":2,\"Asset\":{\"FullPath\":\"a.png\"}}," +
                "{\"ControlId\":5}]}");

            var carousel = Assert.IsAssignableFrom<ICarouselControl>(startScreen.Controls[0]);
            Assert.Equal(12, carousel.MaxTitles);
            Assert.Equal(5, carousel.DisplayDuration);
            var asset = Assert.IsAssignableFrom<IStartAssetControl>(startScreen.Controls[1]);
            Assert.Equal(AssetTarget.Title, asset.Target);
            Assert.Equal((short)2, asset.Order);
            Assert.Equal("a.png", asset.Asset.FullPath);
            Assert.Equal(ControlType.NotSet, startScreen.Controls[2].ControlType);
        }

        [Fact]
        public void InCartFixedOffReadsAsFixedDiscount()
        {
            // The service name RentOneGetFixedOff maps to InCartType.FixedDiscount.
            var inCart = JsonConvert.DeserializeObject<KioskInCartDetails>("{\"InCartType\":\"RentOneGetFixedOff\",\"Amount\":1.5}");

            Assert.Equal(InCartType.FixedDiscount, inCart.InCartType);
        }
    }
}
