-- The field maintenance application's startup script: the screens' themed controls and the services they use
-- registered (the rental application's setup, which loads its views), then its menu, whose Planograms choice shows
-- the planograms.
kernel.setup_the_rental_application()
kernel.pushview('main_menu_view')
kernel.showview()
