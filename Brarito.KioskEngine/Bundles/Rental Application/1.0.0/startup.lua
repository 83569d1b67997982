-- The rental application's startup script: its services set up, a rental session (the start view reads it), then
-- its start view; the message queue's worker delivers what the application queues.
kernel.setup_the_rental_application()
kernel.queuestartworker()
kernel.close_open_session_and_start_new_rental_session('Rental application start')
kernel.start_the_rental_application()
