-- The rental application's startup script: its services set up, then its start view.
kernel.setup_the_rental_application()
kernel.start_the_rental_application()
