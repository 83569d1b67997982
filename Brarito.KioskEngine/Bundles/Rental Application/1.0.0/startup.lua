-- The rental application's startup script: its services set up, a rental session (the start view reads it), then
-- its start view; the message queue's worker delivers what the application queues.
kernel.setup_the_rental_application()
kernel.queuestartworker()
-- The reservations hand on the status of the discs they reserve and free (Reserved, Known): each disc's entry in the
-- cache takes it, so that a reserved disc is not handed out again.
kernel.register_update_barcode_status_callback(function(barcodes, status)
  local positions = kernel.dataservicegetall('cache', 'BarcodePosition') or { keys = {} }
  local changed = {}
  for _, barcode in pairs(barcodes) do changed[barcode] = true end
  for _, position in ipairs(positions.keys) do
    local entry = load('return ' .. positions[position])()
    if changed[entry.barcode] then
      entry.status = status
      local fields = {}
      for name, value in pairs(entry) do fields[#fields + 1] = string.format('[%q]=%q', name, value) end
      kernel.dataserviceset('cache', 'BarcodePosition', position, '{' .. table.concat(fields, ', ') .. '}')
    end
  end
end)
kernel.close_open_session_and_start_new_rental_session('Rental application start')
kernel.start_the_rental_application()
