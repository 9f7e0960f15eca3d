// Missing game type, written from its callers: the events of a carousel item (click, selected, unselected).
public delegate void CarouselItemHandler(CarouselItemController item);
