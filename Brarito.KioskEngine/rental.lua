-- Example for the rental application (033) from the engine start: its setup and start, then rental functions (011)
-- of each group that runs here. Run with the kiosk client service and its back-end stand-in running (see README):
-- MONO_IOMAP=all xvfb-run -a mono Brarito.KioskEngine/bin/Debug/net48/Brarito.KioskEngine.exe Brarito.KioskEngine/rental.lua
local data = kernel.combinepaths(kernel.expandmacros("${RunningPath}"), "Data")

-- the kiosk's data as its syncs leave it: the profile (catalogue) staged, two discs in the cache
kernel.writealltext(kernel.combinepaths(data, "Profile.staged"), [[{
  "Stores": { "0": { "StoreId": 1001, "City": "Springfield", "State": "IL", "Sellthru": true, "PurchasePrice": 9.99, "RentalTaxRate": 0.08, "ReturnTime": "21:00" } },
  "Titles": {
    "101": { "ProductId": 101, "ProductTypeId": 1, "LongName": "The First Film", "SortName": "first film", "Genres": [], "MerchandiseDate": "2024-01-02T00:00:00", "SortDate": "2024-01-02T00:00:00" },
    "102": { "ProductId": 102, "ProductTypeId": 6, "LongName": "The Second Film", "SortName": "second film", "Genres": [], "MerchandiseDate": "2024-02-03T00:00:00", "SortDate": "2024-02-03T00:00:00" } },
  "ProductTypes": { "1": { "ProductTypeId": 1, "ProductTypeName": "DVD", "ProductFamilyId": 1 }, "6": { "ProductTypeId": 6, "ProductTypeName": "Blu-ray", "ProductFamilyId": 1 } },
  "ProductGroups": { "501": { "ProductGroupId": 501, "ProductGroupName": "The First Film", "ProductGroupTypeId": 1, "ProductIds": [101] },
                     "502": { "ProductGroupId": 502, "ProductGroupName": "The Second Film", "ProductGroupTypeId": 1, "ProductIds": [102] } }
}]])
for id, barcode in pairs({ [101] = "100000101", [102] = "100000102" }) do
  kernel.datastoreset("cache", "BarcodePosition", "1@" .. (id - 100), '{barcode="' .. barcode .. '", status="IN"}')
  kernel.datastoreset("cache", "ProductCatalog", tostring(id), '{is_available=true, in_stock=true, product_family_name="Movie", product_type_name="DVD"}')
  kernel.datastoreset("cache", "ProductToBarcode", tostring(id), '{["' .. barcode .. '"]=true}')
end

-- a reservation of both discs, as the broker leaves it
local reservations = kernel.combinepaths(data, "Reservations")
if not kernel.doesdirectoryexist(reservations) then os.execute("mkdir \"" .. reservations .. "\"") end
kernel.writealltext(kernel.combinepaths(reservations, "R-2001.dat"), [[{
  "$type": "Brarito.Rental.Model.Reservation.DataFile.ReservationDataFile_V002, Brarito.Rental.Model",
  "Id": "6f0c8a3e-1d2b-4c5d-9e8f-001122334455", "HashedCardId": "card-hash", "ReferenceNumber": "R-2001",
  "ReservationDetails": { "$type": "Brarito.Rental.Model.Reservation.ReservationDetails, Brarito.Rental.Model",
    "ReferenceNumber": "R-2001", "DefaultServiceFee": 0.0, "SubTotal": 4.98, "GrandTotal": 5.38, "TaxRate": 0.08,
    "PricingSet": { "$type": "Brarito.Rental.Model.Pricing.PricingSet, Brarito.Rental.Model", "PriceRecords": [
      { "$type": "Brarito.Rental.Model.Pricing.PricingRecord, Brarito.Rental.Model", "TitleFamily": "Movie", "TitleType": "DVD", "InitialDays": 1, "InitialNight": 1.99, "ExtraNight": 1.99 },
      { "$type": "Brarito.Rental.Model.Pricing.PricingRecord, Brarito.Rental.Model", "TitleFamily": "Movie", "TitleType": "BluRay", "InitialDays": 1, "InitialNight": 2.99, "ExtraNight": 2.99 } ] },
    "ReservedTitles": [
      { "$type": "Brarito.Rental.Model.Reservation.ReservedTitle, Brarito.Rental.Model", "TitleId": 101, "Action": "Rent", "Barcode": "100000101", "Price": 1.99 },
      { "$type": "Brarito.Rental.Model.Reservation.ReservedTitle, Brarito.Rental.Model", "TitleId": 102, "Action": "Rent", "Barcode": "100000102", "Price": 2.99 } ] } }]])

kernel.setup_the_rental_application()
kernel.start_the_rental_application()

-- store and kiosk data
local store = kernel.get_store()
print("store " .. tostring(store.store_id) .. " in " .. tostring(store.state) .. ", returns by " .. tostring(store.return_time) .. ", sells used discs: " .. tostring(kernel.get_can_sell_used()))
print("title 101: " .. tostring(kernel.get_product_catalog_title(101).long_name) .. "; culture " .. kernel.rental_get_default_culture())

-- a session opened
kernel.close_open_session_and_start_new_rental_session("rental example")
print("session " .. tostring(kernel.get_session_value("KioskSessionId")) .. " opened")

-- reservations: the one the pickup validated
kernel.set_validated_reservations({ "R-2001" })
print("reservations: " .. kernel.get_account_reservations_count())

-- a cart with the reservation's two titles, and its price
local cart = kernel.create_rental_shopping_cart(kernel.sessionstartnew2("1001"))
kernel.populate_shopping_cart_with_reservation_items(cart, "R-2001")
print("cart items: " .. kernel.current_rental_shopping_cart_item_count())
local total = 0
for _, item in ipairs(kernel.get_rental_shopping_cart_items(cart) or {}) do
  print(string.format("  %s %s %s: %.2f", item.action, item.product_type, item.barcode, item.price))
  total = total + item.price
end
print(string.format("cart price: %.2f", total))

-- an inventory snapshot of both slots, sent to the kiosk client service
kernel.invsvcs_snapshot("1001", { { barcode = "100000101", deck = 1, slot = 1, status = "IN" }, { barcode = "100000102", deck = 1, slot = 2, status = "IN" } })
print("snapshot sent")

-- maintenance mode on and off
kernel.add_maintenance_mode_reason("Hal2", "0001HAL")
print("maintenance after a HAL reason: " .. tostring(kernel.is_in_maintenance_mode()))
kernel.clear_hal_maintenance_mode()
print("maintenance after clearing it: " .. tostring(kernel.is_in_maintenance_mode()))

-- a message popup (drawn by WPF, which this runtime lacks: the view is pushed, not drawn)
kernel.show_message_popup_view_vend_error(function() end, function() end)
print("popup showing: " .. tostring(kernel.is_message_popup_view_showing()))

-- a mistake the code checks for: a barcode that is not a disc's
print("is 'ABC' a valid barcode? " .. tostring(kernel.is_valid_barcode("ABC")) .. "; is 100000101? " .. tostring(kernel.is_valid_barcode("100000101")))

-- the session closed (and the next one opened)
local before = tostring(kernel.get_session_value("KioskSessionId"))
kernel.close_open_session_and_start_new_rental_session("rental example done")
print("session replaced: " .. tostring(before ~= tostring(kernel.get_session_value("KioskSessionId"))))
kernel.applyunsafeshutdown()
