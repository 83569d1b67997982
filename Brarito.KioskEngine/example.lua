-- Example for the kiosk engine: kernel functions of each group that runs here.
-- Run: MONO_IOMAP=all xvfb-run -a mono Brarito.KioskEngine/bin/Debug/net48/Brarito.KioskEngine.exe Brarito.KioskEngine/example.lua

-- math and dates
print("round(2.345, 2) = " .. tostring(kernel.round(2.345, 2)))
print("1536000 bytes = " .. kernel.formatasbytesize(1536000))
local due = kernel.dateadd({ year = 2024, month = 1, day = 30, hour = 12, min = 0, sec = 0 }, "1.2.00:30:00")
print(string.format("2024-01-30 12:00 + 1 month 2 days 30 min = %04d-%02d-%02d %02d:%02d", due.year, due.month, due.day, due.hour, due.min))

-- files and paths
local file = kernel.combinepaths(os.getenv("TMPDIR") or "/tmp", "kiosk-example.txt")
kernel.writealltext(file, "Hello from the kiosk engine")
print(kernel.getfilenamefrompath(file) .. " exists: " .. tostring(kernel.doesfileexist(file)) .. ", says: " .. kernel.readalltext(file))
kernel.deletefile(file)

-- data store
kernel.datastoreset("example", "visits", "count", (kernel.datastoreget("example", "visits", "count") or 0) + 1)
print("visits stored: " .. tostring(kernel.datastoreget("example", "visits", "count")) .. ", keys: " .. kernel.datastorecount("example", "visits"))

-- settings and macros
kernel.setmachinevalue("Store", "Name", "Example kiosk")
print("machine setting Store/Name = " .. kernel.getmachinevalue("Store", "Name") .. ", missing = " .. kernel.getuservalueordefault("Store", "Missing", "default"))
kernel.setmacro("Greeting", "hello")
print(kernel.expandmacros("macro: ${Greeting}, engine ${EngineVersion}"))

-- queue (no processor is registered here, so the message waits in the queue)
kernel.queuedeletemessagesbytype("Example")
for _, message in ipairs(kernel.queuegetmessages("Example")) do print("old message " .. message.id) end
kernel.queuestartworker()
print("queue worker started: " .. tostring(kernel.queueisworkerstarted()) .. ", Example messages: " .. tostring(kernel.queuecounts().Example or 0))
kernel.queuestopworker()

-- timers: the engine runs them after the script; the last tick shuts the engine down
local ticks = 0
kernel.timercreate("tick", 100, 100, function()
    ticks = ticks + 1
    print("tick " .. ticks)
    if ticks == 3 then
        kernel.timerremove("tick")
        kernel.applyunsafeshutdown()
    end
end)
print("script done, timer exists: " .. tostring(kernel.timerexists("tick")))
